// Missing game type, written from its callers: the after-fight (Phase4) chat of emotes and short sentences
// with the opponent (PhotonGameNetwork.SendP4Talks / ReceiveP4Talks).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class P4TalkManager : MonoBehaviour
{
    private static P4TalkManager _instance;

    public P4Talks talks;
    // The list of talks to choose from (items: PopUpTalksItem).
    public PopUpScrollable talksPopUp;
    // One sprite per P4Talk.Emotes value.
    public Sprite[] emoteSprites = new Sprite[4];

    public Button talkButton;
    public Text opponentSentence;
    public Image opponentEmote;

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    /// The opponent has left: no more talking.
    public static void DeactiveTalks()
    {
        if (_instance != null && _instance.talkButton != null)
            _instance.talkButton.interactable = false;
    }

    /// Shows the sentence the opponent sent; false when the talk panel is not there yet (the caller retries).
    public static bool OnReceiveSentenceRPC(int sentenceID)
    {
        if (_instance == null)
            return false;

        P4Talk talk = _instance.talks.list.Find(t => t.id == sentenceID);
        if (talk != null)
        {
            _instance.opponentSentence.text = talk.GetTranslatedSentence();
            _instance.opponentEmote.sprite = GetSprite(talk.emot);
        }
        return true;
    }

    /// The talk button: lists the talks; the one clicked goes to the opponent.
    public void OpenTalks()
    {
        PopUpScrollable popUp = Instantiate(talksPopUp);
        popUp.LoadScrollabledList(talks.list.ConvertAll(t => new PopUpElement.ScrollableObject { parametters = new object[] { t } }), talk =>
        {
            PhotonGameNetwork.instance.SendP4Talks(talk.objectId);
            popUp.Hide();
        });
    }

    public static Sprite GetSprite(P4Talk.Emotes emote)
    {
        if (_instance == null || (int)emote >= _instance.emoteSprites.Length)
            return null;
        return _instance.emoteSprites[(int)emote];
    }
}
