/*
 * Networked chat overlay. The chat button opens an input box, and a second press or Send
 * broadcasts the line to every peer by RPC, in the sender's colour. Each peer keeps up to ten
 * messages, newest first, and counts each down from 20 seconds. A message fades over its last 10
 * seconds and is dropped at zero.
 */
using UnityEngine;

public class ChatGUI : MonoBehaviour {
	private string PlayerName;
	/// <summary>
	/// Newest message is at index 0; OnGUI draws entry x at y = 160 + 30x.
	/// </summary>
	private ChatMessage[] ChatBuffer = new ChatMessage[0];
	private bool entering = false;
	private string newChat = "";
	public GUIStyle ChatFont;
	private Color chatColour;
	
	[System.Serializable]
	public class ChatMessage {
		public string message;
		public float time;
		public Color colour;
	}
	
	private void Start () {
	}
	
	private void Update () {
		if(Input.GetButtonDown("chat")) {
				if(entering) {
					InitChat();
				}
				else {
					entering = true;
				}
		}
		if(Network.peerType == NetworkPeerType.Disconnected) {
			entering = false;
		}
		for(int x = 0; x < ChatBuffer.Length; x++) {
			ChatBuffer[x].time -= Time.deltaTime;
			if(ChatBuffer[x].time <= 0) {
				// Removal shifts later entries down, so x steps back to recheck the same index.
				RemoveElements(x);
				x--;
			}
		}
	}
	
	/// <summary>
	/// Until this runs, sent lines have nothing before the colon and are black.
	/// </summary>
	private void SetPrefs(HelperClasses.ChatInfo info) {
		PlayerName = info.name;
		chatColour = info.colour;
	}
	
	private void InitChat() {
		entering = false;
		if(newChat != "") {
			// Colour travels as three floats; the receiver rebuilds it with alpha 1.
			networkView.RPC("SendChat", RPCMode.All, PlayerName + ": " + newChat, chatColour.r, chatColour.g, chatColour.b);
			newChat = "";
		}
		
	}
	
	[RPC]
	private void SendChat(string message, float r, float g, float b) {
		ChatMessage newMessage = new ChatMessage();
		newMessage.message = message;
		newMessage.colour = new Color(r, g, b, 1);
		newMessage.time = 20;
		AddElements(newMessage);
	}
	
	private void AddElements(ChatMessage newMessage) {
		ChatMessage[] newBuffer;
		// At ten messages the length stays the same, so the oldest entry falls off the end.
		if(ChatBuffer.Length < 10) {
			newBuffer = new ChatMessage[ChatBuffer.Length + 1];
		}
		else {
			newBuffer = new ChatMessage[ChatBuffer.Length];
		}
		for(int x = 0; x < newBuffer.Length; x++) {
			if(x == 0) {
				newBuffer[x] = newMessage;
			}
			else {
				newBuffer[x] = ChatBuffer[x-1];
			}
		}
		ChatBuffer = newBuffer;
	}
	
	private void RemoveElements(int index) {
		// Needs a valid index into a non-empty buffer.
		ChatMessage[] newBuffer = new ChatMessage[ChatBuffer.Length-1];
		for(int x = 0; x < newBuffer.Length; x++) {
			if(x < index) {
				newBuffer[x] = ChatBuffer[x];
			}
			else {
				newBuffer[x] = ChatBuffer[x+1];
			}
		}
		ChatBuffer = newBuffer;
	}
	
	private void OnGUI() {
		if(entering) {
			Rect InputRect = new Rect(Screen.width / 2 - 250, Screen.height / 2 + 70, 500, 80);
			GUI.BeginGroup(InputRect);
			Rect backdrop = new Rect(10, 20, 400, 40);
			GUI.Box(backdrop, "");
			GUI.SetNextControlName("ChatField");
			Rect iRect = new Rect(10, 20, 400, 40);
			newChat = GUI.TextField(iRect, newChat, ChatFont);
			Rect buttonRect = new Rect(420, 30, 60, 30);
			if(GUI.Button(buttonRect, "Send")) {
				InitChat ();
			}
			GUI.FocusControl("ChatField");
			GUI.EndGroup();
		}
		for(int x = 0; x < ChatBuffer.Length; x++) {
			// Alpha is time/10, so a message with 5 seconds left draws at half opacity.
			if(ChatBuffer[x].time < 10) {
				Color newColour = new Color(ChatBuffer[x].colour.r, ChatBuffer[x].colour.g, ChatBuffer[x].colour.b, ChatBuffer[x].time/10);
				GUI.color = newColour;
			}
			else {
				GUI.color = ChatBuffer[x].colour;
			}
			Rect chatRect = new Rect(10, 160 + x * 30, 1000, 30);
			GUI.Label (chatRect, ChatBuffer[x].message, ChatFont);
			Color resetColour = new Color(1f, 1f, 1f, 1f);
			GUI.color = resetColour;
		}
	}
}
