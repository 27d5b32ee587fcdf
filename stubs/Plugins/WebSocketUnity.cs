// Stand-in for the WebSocketUnity plug-in: hands on to System.Net.WebSockets.ClientWebSocket; every event
// reaches the delegate on the main thread, from the Update of a hidden pump object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public interface WebSocketUnityDelegate
{
	void OnWebSocketUnityOpen(string sender);
	void OnWebSocketUnityClose(string reason);
	void OnWebSocketUnityReceiveMessage(string message);
	void OnWebSocketUnityReceiveDataOnMobile(string base64EncodedData);
	void OnWebSocketUnityReceiveData(byte[] data);
	void OnWebSocketUnityError(string error);
}

public class WebSocketUnity
{
	static readonly Queue<Action> s_Events = new Queue<Action>();
	static WebSocketUnityPump s_Pump;

	string m_Url;
	WebSocketUnityDelegate m_Delegate;
	ClientWebSocket m_Socket;
	Task m_Sending = Task.CompletedTask;
	bool m_bClosing;

	public WebSocketUnity(string url, WebSocketUnityDelegate d)
	{
		m_Url = url;
		m_Delegate = d;
	}

	public void Open()
	{
		if (s_Pump == null)
		{
			GameObject go = new GameObject("WebSocketUnity");
			s_Pump = go.AddComponent<WebSocketUnityPump>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}
		m_bClosing = false;
		m_Socket = new ClientWebSocket();
		ClientWebSocket ws = m_Socket;
		Task.Run(() => Run(ws));
	}

	public bool IsOpened()
	{
		return m_Socket != null && m_Socket.State == WebSocketState.Open;
	}

	public void Send(byte[] data)
	{
		if (!IsOpened())
		{
			Debug.Log("WebSocketUnity: not open, message dropped");
			return;
		}
		ClientWebSocket ws = m_Socket;
		lock (this)
		{
			// one send at a time, in order
			m_Sending = m_Sending.ContinueWith(t => ws.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Binary, true, CancellationToken.None)).Unwrap();
		}
	}

	public void Close()
	{
		m_bClosing = true;
		if (IsOpened())
		{
			m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).ContinueWith(t => { });
		}
	}

	public byte[] decodeBase64String(string s)
	{
		return Convert.FromBase64String(s);
	}

	async Task Run(ClientWebSocket ws)
	{
		try
		{
			await ws.ConnectAsync(new Uri(m_Url), CancellationToken.None);
		}
		catch (Exception e)
		{
			Post(() => m_Delegate.OnWebSocketUnityError(e.Message));
			return;
		}
		Post(() => m_Delegate.OnWebSocketUnityOpen(m_Url));

		byte[] buf = new byte[8192];
		MemoryStream ms = new MemoryStream();
		try
		{
			while (true)
			{
				WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
				if (r.MessageType == WebSocketMessageType.Close)
				{
					string reason = r.CloseStatusDescription ?? string.Empty;
					Post(() => m_Delegate.OnWebSocketUnityClose(reason));
					try { await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None); } catch (Exception) { }
					return;
				}
				ms.Write(buf, 0, r.Count);
				if (!r.EndOfMessage) continue;
				byte[] data = ms.ToArray();
				ms.SetLength(0);
				if (r.MessageType == WebSocketMessageType.Binary) Post(() => m_Delegate.OnWebSocketUnityReceiveData(data));
				else Post(() => m_Delegate.OnWebSocketUnityReceiveMessage(Encoding.UTF8.GetString(data)));
			}
		}
		catch (Exception e)
		{
			Post(() => m_Delegate.OnWebSocketUnityError(e.Message));
		}
	}

	// a socket closed by the game itself reports nothing more
	void Post(Action a)
	{
		if (m_bClosing) return;
		lock (s_Events) s_Events.Enqueue(a);
	}

	// main thread, one event at a time (an exception leaves the rest for the next frame)
	public static void Drain()
	{
		while (true)
		{
			Action a;
			lock (s_Events)
			{
				if (s_Events.Count == 0) return;
				a = s_Events.Dequeue();
			}
			a();
		}
	}
}

// hidden pump: delivers the queued socket events during a frame
public class WebSocketUnityPump : MonoBehaviour
{
	void Update()
	{
		WebSocketUnity.Drain();
	}
}
