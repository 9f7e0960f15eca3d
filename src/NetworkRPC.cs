/*
 * Turns remote procedure calls into serialized fragments and dispatches received calls by
 * reflection onto PhotonGameNetwork.instance. RPCSend serializes a Packet and either wraps it in
 * one fragment or splits it with BreakPacket. Every outgoing message is recorded in a pending
 * list, which UpdateAcknowledge ages and HandleMessage clears on an 'R' confirmation. On receipt,
 * HandleMessage drops repeats per sender and message id, then runs whole packets at once or
 * buffers fragments by key until all have arrived. Fragment keys come from a pool that Init fills
 * and that a received 'K' message refills.
 */
using UnityEngine;
using GooglePlayGames;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Shared by every NetworkRPC instance and filled once, by the first constructor call.
/// </summary>
public static class NetworkRPCMethods
{
	public static MethodInfo[] methodsRPC = null;
}

public class NetworkRPC
{
	/// <summary>
	/// Serialized payload of one call; sizeMethod holds the method name length and sizeData the
	/// argument count.
	/// </summary>
	[Serializable]
	public struct Packet
	{
	    public UInt32 sizeMethod;
	    public string methodName;
	    public UInt32 sizeData;
	    public object[] data;
	}

	/// <summary>
	/// type is 'U' for call data, 'R' for a reception confirmation and 'K' for a released key.
	/// index and count are -1 when data is a whole Packet; otherwise index is this part's slot
	/// among count parts that share key.
	/// </summary>
	[Serializable]
	public struct FragmentData
	{
		public char type;
		public UInt64 messageId;
	    public char key;
	    public Int16 index;
	    public Int16 count;
		public UInt32 sizeRecipientId;
		public string recipientId;
		public UInt32 sizeSenderId;
		public string senderId;
		public byte[] data;
	};

	MethodInfo[] _methodsRPC;
    /// <summary>
    /// Pool of fragment keys; BreakPacket takes one per split message and a received 'K' message
    /// puts one back.
    /// </summary>
    Queue<char> _keyQueue = new Queue<char>();
    /// <summary>
    /// Next message id; each message built by RPCSend, BreakPacket or RPCFreeFragmentKey takes the
    /// current value and increments it, so the parts of one split message get consecutive ids.
    /// </summary>
    ulong _sentIndex;
    ulong _receivedIndex;
    /// <summary>
    /// Per key, an array of count slots in which a slot with index -1 has not arrived yet.
    /// </summary>
    Dictionary<char, FragmentData[]> _fragmentsReceived = new Dictionary<char, FragmentData[]>();
	/// <summary>
	/// Message ids already handled, per sender id, used to drop repeats.
	/// </summary>
	Dictionary<string, List<UInt64>> _receivedMessagesId = new Dictionary<string, List<UInt64>>();
	/// <summary>
	/// Outgoing messages waiting for an 'R' confirmation; Ackownledge removes single entries and
	/// CleanUp empties the list.
	/// </summary>
	List<NoAknowledgedData> _noAcknowledged = new List<NoAknowledgedData>();
	bool _runThread = true;
	bool _isConnected = true;
	/// <summary>
	/// Seconds of accumulated time after which a pending entry is retargeted and its timer
	/// restarts.
	/// </summary>
	const float ttl = 0.5f;

	public class NoAknowledgedData
	{
		public string recipientId = string.Empty;
		public string senderId = string.Empty;
		public UInt64 messageId;
		public float time;
		public FragmentData message;
	};
	/// <summary>
	/// GetMethods() with no arguments returns only public methods, so a call target must be public
	/// and carry BkNetwork to be reachable through RPCReceive.
	/// </summary>
	public NetworkRPC ()
	{
		if( NetworkRPCMethods.methodsRPC == null)
		{
			NetworkRPCMethods.methodsRPC = typeof(PhotonGameNetwork).GetMethods().Where(m => m.GetCustomAttributes(typeof(BkNetwork), false).Length > 0).ToArray();
		}
	}
	~NetworkRPC() { _runThread = false; }
    /// <summary>
    /// Fills the pool with 27 keys, 'A' plus 0 to 26, that is 'A' through '[', the same range
    /// UpdateAssembleFragments scans. Keys are added without clearing, so calling Init twice
    /// without CleanUp in between leaves each key in the pool twice.
    /// </summary>
    public void Init()
    {
        for (Int32 i = 0; i < 27; ++i)
        {
            _keyQueue.Enqueue((char)('A' + i));
        }
		_runThread = true;
    }

	/// <summary>
	/// Empties the key pool as well, so Init must run again before any message needs BreakPacket.
	/// </summary>
	public void CleanUp()
	{
		_noAcknowledged.Clear();
		_fragmentsReceived.Clear();
		_receivedMessagesId.Clear();
		_keyQueue.Clear();
		_runThread = false;
	}

	/// <summary>
	/// Coroutine that wakes every 0.125 seconds while _runThread is set and the player is
	/// authenticated; an exception in one pass is logged and the loop goes on. Pending entries age
	/// only while ConnectionManager reports a connected room.
	/// </summary>
	public IEnumerator UpdateAcknowledge()
	{
		Boolean testPing = false;
		while(_runThread && PlayGamesPlatform.Instance.IsAuthenticated())
		{
			try 
			{
				testPing = false;
				if( ConnectionManager.IsRoomConnected())
				{
					Int32 indexAcknowledge = 0;
					while(indexAcknowledge < _noAcknowledged.Count)
					{
						NoAknowledgedData currentAcknowledge = _noAcknowledged[indexAcknowledge];

						currentAcknowledge.time += Time.deltaTime;

						if( currentAcknowledge.time > ttl)
						{
                            testPing = true;
							// An entry with an empty recipient stays untargeted; otherwise its
							// recipient follows the current remote participant.
							if( currentAcknowledge.recipientId != string.Empty)
							{
								String currentRemote = ConnectionManager.GetRemoteParticipant();

	                            if (currentRemote != currentAcknowledge.recipientId)
	                            {
	                                currentAcknowledge.recipientId = currentRemote;
	                            }
							}
							
							currentAcknowledge.time = 0.0f;
						}
						indexAcknowledge++;
					}
				}

				if(testPing)
				{
				}

			}
			catch (Exception e)
			{
				Debug.LogError( e.Message + "\n" + e.StackTrace);
			}

			yield return new WaitForSeconds(0.125f);
		}
	}

	private void PingTest()
	{
		try
		{
			var host = System.Net.Dns.GetHostAddresses("google.com")[0];
			Ping ping = new UnityEngine.Ping(host.ToString());
			DateTime oldTime = System.DateTime.Now;
			Boolean hasTimeout = false;
			const double _LimitInSecondsTimeout = 10.0;
			while (!hasTimeout && !ping.isDone)
			{
				if ((System.DateTime.Now - oldTime).TotalSeconds >= _LimitInSecondsTimeout)
				{
					hasTimeout = true;
					ping.DestroyPing();
				}
			}
			if( !hasTimeout && ping.isDone)
			{
				if(!_isConnected)
				{
					ConnectionManager.SignalDisconection(true);
				}
				_isConnected = true;
			}
			else
			{
				_isConnected = false;
			}
		}
		catch(Exception)
		{
			_isConnected = false;
		}
	}
	
	/// <summary>
	/// Queue.Dequeue throws InvalidOperationException on an empty pool: before Init, after CleanUp,
	/// or while all keys are out.
	/// </summary>
	char ConsumeKey()
	{
		return _keyQueue.Dequeue();
	}

	void AddKey( char _Key)
	{
		_keyQueue.Enqueue( _Key);
	}

	/// <summary>
	/// Returns false without recording anything when the platform is not authenticated, the method
	/// name is empty or there are no arguments; otherwise returns true.
	/// </summary>
	public Boolean RPCSend( string _MethodName, object[] _Data, string _ParticipantId = "", Boolean _TCP = true)
	{
		if (PlayGamesPlatform.Instance == null || !PlayGamesPlatform.Instance.IsAuthenticated() || _MethodName == string.Empty || _Data.Length <= 0)
		{
			return false;
		}
		Packet toSend = new Packet();
		toSend.sizeMethod = (UInt32)_MethodName.Length;
		toSend.methodName = _MethodName;
		toSend.sizeData = (UInt32)_Data.Length;
		toSend.data = _Data;
        Byte[] byteArray = ObjectSerializer.ObjectToByteArray(toSend);
        // Limit in bytes per fragment. A packet exactly at the limit is still split, into
        // ceil(1200 / 1200) = 1 fragment with index 0 and count 1.
        Int32 maxSize = _TCP? 1200 : 850;

		if(byteArray.Length >= maxSize)
		{
    		List<FragmentData> fragments = new List<FragmentData>();
            fragments = BreakPacket( byteArray, (Int16)maxSize, _ParticipantId);
		}
		else
		{
			// Index and count -1 and key '\0' tell HandleMessage to pass the data straight to
			// RPCReceive.
			FragmentData fragment = new FragmentData();
			fragment.data = byteArray;
			fragment.count = -1;
			fragment.index = -1;
			fragment.key = '\0';
			fragment.messageId = _sentIndex;
			fragment.type = 'U';
			fragment.senderId = ConnectionManager.GetLocalParticipant();
			fragment.sizeSenderId = (UInt32)fragment.senderId.Length;
			fragment.recipientId = _ParticipantId;
			fragment.sizeRecipientId = (UInt32)_ParticipantId.Length;

			NoAknowledgedData toAknowledge = new NoAknowledgedData();
			toAknowledge.message = fragment;
			toAknowledge.messageId = _sentIndex;
			toAknowledge.time = 0.0f;
			toAknowledge.recipientId = _ParticipantId;
			toAknowledge.senderId = ConnectionManager.GetLocalParticipant();
			_noAcknowledged.Add( toAknowledge);

			_sentIndex++;
		}
        return true;
	}

	/// <summary>
	/// Splits into ceil(length / maxSize) parts: for 2500 bytes and a limit of 1200 that is 3 parts
	/// of 1200, 1200 and 2500 - 2 * 1200 = 100 bytes. All parts share one key from the pool, each
	/// gets its own message id and pending entry, and the receiver places them by index.
	/// </summary>
	public List<FragmentData> BreakPacket(byte[] _message, Int16 _maxSize, string _participantId)
	{
		List<FragmentData> messages = new List<FragmentData>();
		Int16 amountOfMessages = (Int16)Mathf.CeilToInt( _message.Length / (float)_maxSize);
        char key = ConsumeKey();
		for( Int32 cIndex = 0; cIndex < amountOfMessages; cIndex++)
		{
			FragmentData fragment = new FragmentData();
			fragment.count = amountOfMessages;
			fragment.index = (Int16)cIndex;
			fragment.messageId = _sentIndex;
            fragment.key = key;
			fragment.type = 'U';

			// senderId stays null when no user is authenticated.
			if(PlayGamesPlatform.Instance.IsAuthenticated())
			{
				fragment.senderId = ConnectionManager.GetLocalParticipant();
				fragment.sizeSenderId =  (UInt32)fragment.senderId.Length;
			}

			fragment.recipientId = _participantId;
			fragment.sizeRecipientId = (UInt32)_participantId.Length;
			Int32 messageSize = 0;
			if( cIndex == amountOfMessages-1)
			{
				messageSize = _message.Length - (cIndex * _maxSize);
			}
			else
			{
				messageSize = _maxSize;
			}
			fragment.data = new Byte[messageSize];
			for(Int32 internalIndex = 0; internalIndex < messageSize; internalIndex++)
			{
				fragment.data[internalIndex] = _message[(cIndex*_maxSize) + internalIndex];
			}

			messages.Add( fragment);
            NoAknowledgedData toAknowledge = new NoAknowledgedData();
            toAknowledge.message = fragment;
            toAknowledge.messageId = _sentIndex;
            toAknowledge.time = 0.0f;
            toAknowledge.recipientId = _participantId;
            toAknowledge.senderId = ConnectionManager.GetLocalParticipant();
            _noAcknowledged.Add( toAknowledge);
			_sentIndex++;
		}
		return messages;
	}

	/// <summary>
	/// Steps through the keys 'A' to '[' by number instead of enumerating the dictionary, so
	/// AssembleFragments can remove an entry during the loop. A key is ready once no slot still has
	/// index -1, and messageSize then sums the data lengths of its parts.
	/// </summary>
	void UpdateAssembleFragments()
	{
		for( Int32 cKeyIndex = 'A'; cKeyIndex < '\\'; ++cKeyIndex)
		{
			FragmentData[] fragments = null;
			if( !_fragmentsReceived.TryGetValue(
                (char)cKeyIndex,
                out fragments))
			{
				continue;
			}
			Boolean hasAllFragments = true;
			Int32 messageSize = 0;
			for( Int32 messageIndex = 0; messageIndex < fragments.Length; messageIndex++)
			{
				if(fragments[messageIndex].index < 0)
				{
					hasAllFragments = false;
				}
				else
				{
					messageSize+= fragments[messageIndex].data.Length;
				}
			}
				
			if(hasAllFragments)
			{
                AssembleFragments( fragments, messageSize, (char)cKeyIndex);
			}
		}
	}

    /// <summary>
    /// Joins the parts in slot order, which is index order, and runs the call. It then asks the
    /// sender to release the key and removes the entry, so a later message that reuses the key
    /// starts with a fresh array.
    /// </summary>
    void AssembleFragments( FragmentData[] frags, Int32 messageSize, char key)
    {
        byte[] message = new byte[messageSize];
        int messageIndex = 0;
        for(int fIndex = 0; fIndex < frags.Length; fIndex++)
        {
            for( int dataIndex = 0; dataIndex < frags[fIndex].data.Length; ++dataIndex)
            {
                message[messageIndex] = frags[fIndex].data[dataIndex];
                messageIndex++; 
            }
        }
		RPCReceive( message);
		RPCFreeFragmentKey( key, frags[0].senderId); 
        _fragmentsReceived.Remove(key);
    }

	public void HandleMessage(byte[] _Message)
	{	
		_receivedIndex++;
		FragmentData fragment = (FragmentData)ObjectSerializer.ByteArrayToObject(_Message);
		
		// An 'R' message confirms one of our own messages; returning here means confirmations are
		// never confirmed or checked for repeats.
		if(fragment.type == 'R')
		{
			Ackownledge(fragment.messageId, fragment.senderId);
			return;
		}
		// Confirmation comes before the repeat check, so a repeat of a message already handled is
		// still confirmed.
		RPCConfirmReception(fragment.senderId, fragment.messageId);

		// A sender's first message creates its id list; a repeated id returns here.
		List<UInt64> ids = null;
		if( _receivedMessagesId.TryGetValue(fragment.senderId, out ids))
		{
			for( Int32 cIndex = 0; cIndex < ids.Count; cIndex++)
			{
				if( ids[cIndex] == fragment.messageId)
				{
					return;
				}
			}
			ids.Add(fragment.messageId);
		}
		else
		{
			List<UInt64> values = new List<ulong>();
			values.Add( fragment.messageId);
			_receivedMessagesId.Add( fragment.senderId, values);
		}

		// A 'K' message returns the named key to the local pool for reuse by BreakPacket.
		if( fragment.type == 'K')
		{
            _keyQueue.Enqueue(fragment.key);
        }
        else
        {
            if (fragment.index < 0)
            {
                RPCReceive(fragment.data);
            }
            else
            {
                FragmentData[] fragments = null;
                if (!_fragmentsReceived.TryGetValue(fragment.key, out fragments))
                {
                    // New key: the array is sized by count, and every slot is marked with index -1
                    // so UpdateAssembleFragments treats it as missing.
                    _fragmentsReceived.Add(fragment.key, new FragmentData[fragment.count]);
                    if (_fragmentsReceived.TryGetValue(fragment.key, out fragments))
                    {
                        for(int index = 0; index < fragments.Length; index++)
                        {
                            fragments[index].count = -1;
                            fragments[index].index = -1;
                            fragments[index].data = null;
                            fragments[index].key = '\0';
                        }
                    }
                }
                // Stored by the part's own index, so parts may arrive in any order.
                fragments[fragment.index] = fragment;    
                UpdateAssembleFragments();
            }
        }
	}

	/// <summary>
	/// Invokes the first cached method whose name equals packet.methodName, with the packet's data
	/// as arguments; when no name matches, nothing runs. Returns true either way.
	/// </summary>
	public Boolean RPCReceive(byte[] _Message)
	{
		Packet packet = (Packet)ObjectSerializer.ByteArrayToObject(_Message);
		foreach(MethodInfo method in NetworkRPCMethods.methodsRPC)
		{
			if(method.Name == packet.methodName)
			{
				object[] objs = (object[])packet.data;
				method.Invoke(PhotonGameNetwork.instance, objs);
				break;
			}
		}
		return true;
	}

	/// <summary>
	/// Builds a 'K' message addressed to the original sender and records it as pending under a
	/// fresh message id.
	/// </summary>
	Boolean RPCFreeFragmentKey( char _Key, string senderId)
	{
		FragmentData confirmation = new FragmentData();
		confirmation.index = -1;
		confirmation.count = -1;
		confirmation.data = null;
		confirmation.key = _Key;
		confirmation.messageId = _sentIndex;
		confirmation.recipientId = senderId;
		confirmation.senderId = ConnectionManager.GetLocalParticipant();
		confirmation.type = 'K';
		Byte[] byteArray = ObjectSerializer.ObjectToByteArray(confirmation);
        NoAknowledgedData toAknowledge = new NoAknowledgedData();
        toAknowledge.message = confirmation;
        toAknowledge.messageId = _sentIndex;
        toAknowledge.time = 0.0f;
        toAknowledge.recipientId = senderId;
        toAknowledge.senderId = ConnectionManager.GetLocalParticipant();
        _noAcknowledged.Add( toAknowledge);
		_sentIndex++;
		return true;
	}

	/// <summary>
	/// The 'R' message carries the received message id and puts the original sender in senderId,
	/// which is the value that sender's Ackownledge compares against its own pending entries.
	/// </summary>
	Boolean RPCConfirmReception(string _SenderId, UInt64 messageId)
	{
		FragmentData confirmation = new FragmentData();
		confirmation.index = -1;
		confirmation.count = -1;
		confirmation.data = null;
		confirmation.key = '\0';
		confirmation.messageId = messageId;
		confirmation.recipientId = _SenderId;
		confirmation.senderId = _SenderId;
		confirmation.type = 'R';
		Byte[] byteArray = ObjectSerializer.ObjectToByteArray(confirmation);
		if(_SenderId == string.Empty)
		{
		}
		else
		{
			string participantId = ConnectionManager.GetRemoteParticipant();
			if( _SenderId != participantId)
			{
				_SenderId = participantId;
			}
		}
		return true;
	}

	/// <summary>
	/// Removes only the first entry that matches both message id and sender; an unknown pair is
	/// ignored.
	/// </summary>
	void Ackownledge( UInt64 messageId, string senderId)
	{
		NoAknowledgedData removeThis = _noAcknowledged.Find( m => m.messageId == messageId && m.senderId == senderId);
		if(removeThis != null)
		{
			_noAcknowledged.Remove( removeThis);
		}
	}
}
