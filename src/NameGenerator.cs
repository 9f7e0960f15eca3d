// Missing game type, written from its callers: makes up a player name for a bot, with a letter Markov chain
// (order 2) learnt from a few sample names.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NameGenerator
{
    static readonly string[] Samples =
    {
        "akira", "haruto", "kenji", "sakura", "yumiko", "renzo", "takeru", "minako", "daisuke", "hikari",
        "kazuma", "naoki", "ayame", "shiro", "tomoya", "kaede", "ryota", "sayuri", "isamu", "noriko"
    };

    static Dictionary<string, List<char>> _chain;

    public static string GenerateRandomMarkovPseudo()
    {
        if (_chain == null)
            _chain = BuildChain();

        int maxLength = Random.Range(4, 9);
        StringBuilder name = new StringBuilder("^^");
        for (int tries = 0; tries < 50 && name.Length - 2 < maxLength; tries++)
        {
            List<char> next;
            if (!_chain.TryGetValue(name.ToString(name.Length - 2, 2), out next))
                break;
            char c = next[Random.Range(0, next.Count)];
            if (c == '$')
            {
                if (name.Length - 2 >= 3)
                    break;
                continue;
            }
            name.Append(c);
        }

        string result = name.ToString(2, name.Length - 2);
        return result.Length == 0 ? "Bot" : char.ToUpper(result[0]) + result.Substring(1);
    }

    // For each pair of letters ("^" = start), the letters that follow it in the samples ("$" = end).
    static Dictionary<string, List<char>> BuildChain()
    {
        Dictionary<string, List<char>> chain = new Dictionary<string, List<char>>();
        foreach (string sample in Samples)
        {
            string word = "^^" + sample + "$";
            for (int i = 2; i < word.Length; i++)
            {
                string key = word.Substring(i - 2, 2);
                List<char> next;
                if (!chain.TryGetValue(key, out next))
                    chain[key] = next = new List<char>();
                next.Add(word[i]);
            }
        }
        return chain;
    }
}
