/*
 * Holds the player's in-game messages and calls the Emails service to send, fetch and delete them.
 * Attachments go out as JSON in attachmentJson, and on fetch that field is deserialized back into
 * attachment. Every message entering list, whether fetched by UpdateSO or pushed through
 * ReceiveMessage, passes through Add, which raises incomming. Remove asks the server to delete and
 * drops the local copy without waiting for the reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InGameMessages : MultiItemSO
{
  public List<EmailsS> list = new List<EmailsS>();

  /// <summary>
  /// Raised by Add once for each message added, with that message as the argument.
  /// </summary>
  public event Action<EmailsS> incomming;

  protected override void RestoreSet(object so)
  {
    // Takes the other instance's list object itself, so both share one list afterwards.
    InGameMessages receivedSo = (InGameMessages)so;
    list = receivedSo.list;
  }

  public void SendToAll(EmailsS[] messages, System.Action<object, Exception, object> callback, object userState = null, bool displayLoader = true)
  {
    // Only messages with an attachment get attachmentJson rewritten. The others are sent with
    // attachmentJson as it was.
    for (int i = 0; i < messages.Length; i++)
    {
      if (messages[i].attachment != null)
      {
        messages[i].attachmentJson = Newtonsoft.Json.JsonConvert.SerializeObject(messages[i].attachment);
      }
    }

    RestIO.instance.Request<EmailsS[]>("Emails", "SendEmails", messages, new System.Action<object, Exception, object>[] { SendToAllCallback, callback }, userState, displayLoader, false, RestIO.RESTMethod.POST);
  }

  private void SendToAllCallback(object obj, Exception error, object userState)
  {
    if(error == null)
    {
      Debug.Log("messages sent");
    }
    else
    {
      Debug.Log("send to all error : " + error.Message);
    }
  }
  
  public void Send(EmailsS msg, System.Action<object, Exception, object> callback, object userState = null, bool displayLoader = true)
  {
    if(msg.attachment != null)
    {
      msg.attachmentJson = Newtonsoft.Json.JsonConvert.SerializeObject(msg.attachment);
    }

    RestIO.instance.Request<EmailsS>("Emails", "SendEmail", msg, new System.Action<object, Exception, object>[] { SendCallback, callback }, userState, displayLoader, false, RestIO.RESTMethod.POST );
  }

  private void SendCallback(object obj, Exception error, object userState)
  {
    if(error == null)
    {
      Debug.Log("message sent");
    }
    else
    {
      Debug.Log("send message error : " + error.Message);
    }
  }

  public void Delete(EmailsS msg, System.Action<object, Exception, object> callback, object userState, bool displayLoader)
  {
    RestIO.instance.Request<EmailsS>("Emails", "DeleteEmail", msg, new System.Action<object, Exception, object>[] { DeleteCallback, callback }, userState, displayLoader, false, RestIO.RESTMethod.POST);
  }

  private void DeleteCallback(object obj, Exception error, object userState)
  {
    if(error == null)
    {
      Debug.Log("message deleted");
    }
    else
    {
      Debug.Log("delete message error : " + error.Message);
    }
  }

  public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader)
  {
    // param is ignored. Messages are fetched for the current user id.
    RestIO.instance.Request<EmailsS[]>("Emails", "GetEmails", GameManager.instance.playerProfil.user.userId, new System.Action<object, Exception, object>[] { GetEmailsCallback, callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
  }

  private void GetEmailsCallback(object obj, Exception error, object userState)
  {
    if (error == null)
    {
      if(obj != null && obj is EmailsS[])
      {
        // The list is rebuilt from scratch and each message is routed through Add. incomming
        // therefore fires again for every message on each refresh, including ones already seen.
        list.Clear();
        EmailsS[] emails = obj as EmailsS[];
        for (int i = 0; i < emails.Length; i++)
        {
          // Messages with a null or empty attachmentJson keep attachment as it arrived.
          if (!string.IsNullOrEmpty(emails[i].attachmentJson))
          {
            emails[i].attachment = Newtonsoft.Json.JsonConvert.DeserializeObject<EmailsS.Attachment>(emails[i].attachmentJson);
          }
          Add(emails[i]);
        }
      }
      else
      {
        Debug.Log("message is null");
      }
    }
    else
    {
      Debug.Log("messages error " + error.Message + " " + error.StackTrace);
    }
  }

  public override void Add(BaseC item)
  {
    list.Add((EmailsS)item);
    if (incomming != null)
    {
      incomming((EmailsS)item);
    }
  }
  
  public override void Remove(BaseC item)
  {
    // The server delete has no callback and shows the loader. The local entry is removed at once,
    // whether or not the delete later succeeds.
    Delete((EmailsS)item, null, null, true);
    list.Remove((EmailsS)item);
  }

  public override byte[] SerializeSet()
  {
    return ObjectSerializer.ObjectToByteArray(list);
  }

  public override void DeserializeSet(byte[] data)
  {
    list = (List<EmailsS>)ObjectSerializer.ByteArrayToObject(data);
  }

  internal void ReceiveMessage(EmailsS msg)
  {
    // Goes through Add, so incomming listeners see pushed messages the same way as fetched ones.
    Add(msg);
  }
}
