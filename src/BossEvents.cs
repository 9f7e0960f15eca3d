/*
 * Tracks the current boss event fetched from the server and answers questions about it. UpdateSO
 * requests the event, and its callback replaces the list with one BossEvent and passes that
 * event's maxLife to spiritStats. ComitScore, GetBossName, GetPercentHealth and GetTotalDamage all
 * read list[0], so they need that fetch to have filled the list first, or they throw
 * ArgumentOutOfRangeException. GetAIProfil picks one of six configured AI profile ids from the
 * player's level. The list can also be serialized to bytes and restored.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BossEvents : MultiItemSO
{
  /// <summary>
  /// Six AI profile ids, one per player level band. GetAIProfil chooses among them.
  /// </summary>
  public int aiProfilIDStep1;
  public int aiProfilIDStep2;
  public int aiProfilIDStep3;
  public int aiProfilIDStep4;
  public int aiProfilIDStep5;
  public int aiProfilIDStep6;

  public List<BossEvent> list = new List<BossEvent>();

  protected override void RestoreSet(object so)
  {
    base.RestoreSet(so);
  }

  public override void Add(BaseC item)
  {
    list.Add((BossEvent)item);
  }

  public override void Remove(BaseC item)
  {
    list.Remove((BossEvent)item);
  }

  public int GetAIProfil()
  {
    var playerLevel = GameManager.instance.playerProfil.user.level.Level;

    // Bands are inclusive: 1–10 gives step 1, 11–20 step 2, 21–30 step 3, 31–40 step 4 and 41–49
    // step 5. A level of 25 returns aiProfilIDStep3. Level 50 and above, and any level below 1,
    // fall through to step 6.
    if (playerLevel >= 1 && playerLevel <= 10)
    {
      return aiProfilIDStep1;
    }
    else if (playerLevel >= 11 && playerLevel <= 20)
    {
      return aiProfilIDStep2;
    }
    else if (playerLevel >= 21 && playerLevel <= 30)
    {
      return aiProfilIDStep3;
    }
    else if (playerLevel >= 31 && playerLevel <= 40)
    {
      return aiProfilIDStep4;
    }
    else if (playerLevel >= 41 && playerLevel <= 49)
    {
      return aiProfilIDStep5;
    }
    return aiProfilIDStep6;
  }

  public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = false)
  {
    // param is not used. This is a GET with no body, and UpdateSOCallback is passed alongside the
    // caller's callback.
    RestIO.instance.Request<BossEventsS>("BossEvents", "GetBossEvent", null, new System.Action<object, Exception, object>[] { UpdateSOCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
  }

  private void UpdateSOCallback(object obj, Exception error, object userState)
  {
    if (error == null)
    {
      if(obj != null && obj is BossEventsS)
      {
        var be = obj as BossEventsS;
        // Clearing first leaves exactly one event in the list, the one just received. After a
        // successful fetch, list[0] is therefore the latest server event.
        list.Clear();
        list.Add(new BossEvent
        {
          id = be.id,
          eventTypeId = be.eventTypeId,
          spiritId = be.spiritId,
          spiritSkinId = be.spiritSkinId,
          maxLife = be.maxLife,
          currentLife = be.currentLife,
          endDate = be.endDate,
          isOpen = true
        });
        // The boss stat is reset from the new event's maxLife each time an event arrives.
        GameManager.instance.spiritStats.SetBossEventStat(list[0].maxLife);

        be = null;
      }
      else
      {
        Debug.LogWarning("No bossEvents found ");
      }
    }
    else
    {
      Debug.LogError("bossEvent error : " + error.Message);
    }
  }
  
  public void ComitScore(int score, object userState, Action<object, Exception, object> callback)
  {
    // The three values sent are the event id from list[0], the player's user id and the score, in
    // that order.
    RestIO.instance.Request<object>("BossEvents", "AddScoreBossLifeBar", new ip<int, int, int>(list[0].id, GameManager.instance.playerProfil.user.userId, score), new System.Action<object, Exception, object>[] { CommitScoreCallback, callback }, userState, false, true, RestIO.RESTMethod.POST);
  }

  private void CommitScoreCallback(object obj, Exception error, object userState)
  {
    if(error == null)
    {
      Debug.Log("Score sent");
    }
    else
    {
      Debug.Log("Error Score sent");
    }
  }

  public string GetBossName()
  {
    // Looks up the boss spirit by the event's spiritId. An unknown id gives an empty string rather
    // than null.
    Spirit spirit = GameManager.instance.spirits.GetFromId(list[0].spiritId);
    if (spirit != null)
    {
      return spirit.name;
    }
    return string.Empty;
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<BossEvent>)ObjectSerializer.ByteArrayToObject(data);
  }

  public BossEvent GetFromId(int id)
  {
    return GetFromId(list, id);
  }
  
  public int GetPercentHealth()
  {
    // Widening to long before multiplying keeps currentLife × 100 from overflowing int when lives
    // exceed about 21 million. Integer division truncates: currentLife 749 and maxLife 1000 give
    // 74900 / 1000 = 74. A maxLife of 0 throws DivideByZeroException.
    long calcul = (long)list[0].currentLife * 100;
    long calcul2 = calcul / list[0].maxLife;
    return (int)calcul2;
  }

  public int GetTotalDamage()
  {
    // Damage dealt so far. maxLife 1000 and currentLife 749 give 251.
    return list[0].maxLife - list[0].currentLife;
  }
}
