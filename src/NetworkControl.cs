/*
 * Runs the lobby and spawning for a game built on Unity's legacy networking. While disconnected it
 * draws controls to host on port 25000, join an IP, set a player name and pick a chat colour; once
 * connected it shows only the peer type. Hosting and joining both end in a Unity callback,
 * OnServerInitialized or OnConnectedToServer, and each callback picks a random spawn point and
 * calls SpawnPlayer. SpawnPlayer saves the settings, network-instantiates the Player prefab, hands
 * it the name and this controller, and sends the chat settings down the hierarchy. Die and canDie
 * share a dead flag that SpawnPlayer clears.
 */
using UnityEngine;

public class NetworkControl : MonoBehaviour {
	
	bool serverUp;
	public GameObject Player;
	ConnectionTesterStatus connectiontest;
	bool testing;
	string IPString;
	bool connected;
	string CurrentInfo;
	string PlayerName;
	bool isDead;
	Color chatColour;

	// Use this for initialization
	void Start () {
		// PlayerPrefs returns "" and 0 for missing keys, so a first run gets black chat text and
		// leaves PlayerName unset. Alpha is not saved, so it is forced to 1.
		string name = PlayerPrefs.GetString("Player Name");
		chatColour.r = PlayerPrefs.GetFloat("ChatColourR");
		chatColour.g = PlayerPrefs.GetFloat("ChatColourG");
		chatColour.b = PlayerPrefs.GetFloat("ChatColourB");
		chatColour.a = 1;
		if(name != "")
		{
			PlayerName = name;
		}
		Network.useNat = false;
	}
	
	// Update is called once per frame
	void Update () {
	
		// While testing is set, the NAT connection test is polled and its status logged every
		// frame.
		if(testing)
		{
			connectiontest = Network.TestConnection();
			Debug.Log(connectiontest);
		}
		
		// Refreshed every frame so both OnGUI branches show the current peer type.
		CurrentInfo = Network.peerType.ToString();
	}
	
	void StartServer () {
		if (!serverUp)
		{
			// Accepts 32 connections on port 25000, the same port ConnectClient dials.
			Network.InitializeServer(32, 25000);
		}
	}
	
	void OnPlayerConnected(NetworkPlayer player) {
		Debug.Log("Player connected from " + player.ipAddress + ":" + player.port);
	}
	
	void OnServerInitialized(){
		
		Debug.Log("Starting a Server");
		
		serverUp = true;
		
		// insideUnitSphere * 100 gives a point within 100 units of the origin, and adding
		// (0,500,0) lifts it. For example, (10,-20,5) becomes (10,480,5).
		Vector3 spawnVec = Random.insideUnitSphere * 100;
		Vector3 newPos = new Vector3(0,500,0);
		
		
		spawnVec = spawnVec + newPos;
		
		Quaternion spawnAng = Random.rotation;
		SpawnPlayer(spawnVec, spawnAng);
	}
	
	public void SpawnPlayer(Vector3 location, Quaternion angle)
	{
		
		// The name is saved before the fallback below, so an empty name stays empty in PlayerPrefs
		// and the fallback lasts only this session.
		PlayerPrefs.SetString("Player Name", PlayerName);
		
		PlayerPrefs.SetFloat("ChatColourR", chatColour.r);
		PlayerPrefs.SetFloat("ChatColourG", chatColour.g);
		PlayerPrefs.SetFloat("ChatColourB", chatColour.b);
		
		if(PlayerName == "")
		{
			PlayerName = "I SMELL";
		}
		GameObject theObject = (GameObject) Network.Instantiate(Player, location, angle, 1);
		// PlayerController keeps this reference so its death camera can reach this controller
		// again.
		theObject.GetComponent<PlayerController>().SetUp(PlayerName, this);
		
		HelperClasses.ChatInfo newInfo = new HelperClasses.ChatInfo();
		newInfo.name = PlayerName;
		newInfo.colour = chatColour;
		
		
		// Reaches this GameObject and its children, not the spawned ship, which is a separate
		// object.
		BroadcastMessage("SetPrefs",newInfo);
		
		Screen.showCursor = false;
		
		// Cleared so canDie returns true again after a respawn.
		isDead = false;
	}
	
	public void Die()
	{
		isDead = true;
	}
	
	public bool canDie()
	{
		return !isDead;
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
		Debug.Log("Clean up after player " + player);
		// Clears the leaver's buffered RPCs and network objects, so peers that join later do not
		// recreate them.
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);
	}
	
	/// <summary>
	/// Returns true if already connected. Otherwise it returns whether Connect reported an
	/// immediate error. A later failure arrives only through OnFailedToConnect, and connected
	/// becomes true only in OnConnectedToServer.
	/// </summary>
	public bool ConnectClient(string ipAdd){
		
		if(!connected)
		{
			NetworkConnectionError error = Network.Connect(ipAdd,25000);
			if(error != NetworkConnectionError.NoError)
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		else
		{
			return true;
		}
	}
	
	void OnFailedToConnect(NetworkConnectionError error) {
    	Debug.Log("Could not connect to server: " + error);
	}
	
	void OnConnectedToServer() {
   		Debug.Log("Connected to server");
		connected = true;
		
		Vector3 spawnVec = Random.insideUnitSphere * 100;
		Vector3 newPos = new Vector3(0,500,0);
		
		
		spawnVec = spawnVec + newPos;
		
		Quaternion spawnAng = Random.rotation;
		SpawnPlayer(spawnVec, spawnAng);
	}
	
	void OnGUI()
	{
		if(Network.peerType == NetworkPeerType.Disconnected)
		{
		Rect Butt = new Rect(10, 10, 150, 40);
			
			if(GUI.Button(Butt, "Start a Server"))
			{
				StartServer();
			}
			
			Rect inputLabel = new Rect(10, 170, 100, 20);
			GUI.Label(inputLabel, "Connect to IP...");

			Rect nameLabel = new Rect(230, 10, 100, 20);
			GUI.Label(nameLabel,"Player Name...");
			
			Rect playerName = new Rect(220, 35, 100, 30);
			PlayerName = GUI.TextField(playerName, PlayerName);

			Rect inputBox = new Rect(10, 200, 100, 30);
			IPString = GUI.TextField(inputBox, IPString);


			Rect Butt2 = new Rect(10, 100, 150, 40);
			

			if(GUI.Button(Butt2, "Connect to a Server"))
			{
				ConnectClient(IPString);
			}

			Rect NickBackground = new Rect(220,70,450,100);
			GUI.Box(NickBackground,"");
		

			Rect chatBoxLabel = new Rect(230,80,200,20);
			GUI.Label(chatBoxLabel, "Set Chat colour");

			// The sliders are tinted with the colour being edited. White is restored afterwards so
			// the status box is drawn untinted.
			GUI.color = chatColour;
			
			chatColour = RGBLabelSlider(new Rect(230,100,200,20), chatColour);
        
			Color white = new Color(1,1,1,1);
			GUI.color = white;
			
			Rect labelDisplay = new Rect(10, 250, 150, 40);
			GUI.Box(labelDisplay, CurrentInfo);

		}
		else
		{
			Rect labelDisplay = new Rect(10, 100, 150, 40);
			GUI.Box(labelDisplay, CurrentInfo);
		}
	}
	
	
	/// <summary>
	/// Stacks the red, green and blue sliders 20 px apart, each passing 1.0f as its upper value.
	/// The function returns the edited copy because Color is a struct.
	/// </summary>
	Color RGBLabelSlider( Rect screenRect, Color rgb ) {
		
        rgb.r = CompoundControls.LabelSlider( screenRect, rgb.r, 1.0f, "Red" );
        screenRect.y += 20; //adjust for spacing
        rgb.g = CompoundControls.LabelSlider( screenRect, rgb.g, 1.0f, "Green" );
        screenRect.y += 20; //adjust for spacing
        rgb.b = CompoundControls.LabelSlider( screenRect, rgb.b, 1.0f, "Blue" );
		return rgb;
	}
	
}
