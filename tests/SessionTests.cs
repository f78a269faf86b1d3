/*
 * Drives the lobby and a running session, then checks hosting, joining, the stored name and
 * colour, connection logging and chat. Each test gets a fresh scene and prefs file from Play. Host
 * and Join click fixed lobby positions, type, then press a button, so they run before any in-game
 * step. The network tests listen or connect on loopback port 25000.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class SessionTests : Play {
	[Fact]
	public void HostingSpawnsTheNamedShipTheFieldAndTheServerBox() {
		GameObject ship = Host("Ace");
		Frames(1);
		Assert.Equal(NetworkPeerType.Server, Network.peerType);
		Assert.Contains("Starting a Server", log.ToString());
		Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		Assert.Equal("Ace", ship.GetComponent<PlayerController>().GetName());
		Assert.Equal(ship.transform, Camera.main.transform.parent);
		GameObject[] asteroids = Named("Asteroid(Clone)");
		Assert.Equal(100, asteroids.Length);
		foreach(GameObject a in asteroids) {
			float scale = a.transform.localScale.x;
			Assert.InRange(scale, 0.75f, 1.25f);
			// Mass must be density 10 times a sphere of radius 10 × scale, within 0.1%: scale 1
			// gives radius 10, volume about 4188.8 and mass about 41888.
			Assert.InRange(a.rigidbody.mass / (10 * 4f / 3 * (float)System.Math.PI * Mathf.Pow(10 * scale, 3)), 0.999f, 1.001f);
		}
		Assert.NotNull(Drawn("Server"));
		Assert.Null(Drawn("Start a Server"));
		Assert.Equal("CURRENT HP = 30", GUI.drawn.Find(c => c.text.StartsWith("CURRENT HP")).text);
	}

	[Fact]
	public void NameAndColourAreStoredAndShownAtTheNextStart() {
		Frames(1);
		Assert.Equal(1, GUI.drawn.Find(c => c.kind == "HorizontalSlider").color.a);
		// This click moves the first slider to 0.75, the value hosting stores under ChatColourR.
		Input.Click(580, 110);
		Frames(1);
		Host("Ace");
		Assert.Equal("Ace", PlayerPrefs.GetString("Player Name"));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("ChatColourR"));
		// Rebuilding keeps the same PlayerPrefs.file, so the new lobby reads back the stored name
		// and slider value.
		Scene.Build();
		Frames(1);
		Assert.Equal("TextField", GUI.drawn.Find(c => c.text == "Ace").kind);
		Assert.Equal("0.75", GUI.drawn.Find(c => c.kind == "HorizontalSlider").text);
	}

	[Fact]
	public void AnEmptyNameSpawnsISmellAndStoresNoName() {
		// An empty name gives the ship the name I SMELL, yet the empty string is what gets stored.
		GameObject ship = Host("");
		Assert.Equal("I SMELL", ship.GetComponent<PlayerController>().GetName());
		Assert.Equal("", PlayerPrefs.GetString("Player Name"));
	}

	/// <summary>
	/// Clicks the lobby's address position, types the loopback address, presses Connect and allows
	/// two frames for the attempt.
	/// </summary>
	void Join() {
		Frames(1);
		Input.Click(60, 215);
		Input.Type("127.0.0.1");
		Frames(1);
		Click("Connect to a Server");
		Frames(2);
	}

	[Fact]
	public void JoiningAListeningServerMakesAClientWithItsShip() {
		// A bare TCP listener is enough for the connection to count; finally stops it so the next
		// test can bind the port again.
		TcpListener server = new TcpListener(IPAddress.Loopback, 25000);
		server.Start();
		try {
			Join();
			Assert.Equal(NetworkPeerType.Client, Network.peerType);
			Assert.Contains("Connected to server", log.ToString());
			Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		}
		finally {
			server.Stop();
		}
	}

	[Fact]
	public void JoiningWithNothingListeningLogsAndStaysInTheLobby() {
		Join();
		Assert.Contains("Could not connect to server: ConnectionFailed", log.ToString());
		Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
		Assert.NotNull(Drawn("Start a Server"));
	}

	[Fact]
	public void TheHostLogsAPlayerThatComesAndCleansUpAfterIt() {
		Host("Ace");
		TcpClient peer = new TcpClient();
		peer.Connect(IPAddress.Loopback, 25000);
		// The host logs the peer by its local port, so waiting on that exact text shows this
		// socket arrived; Until polls up to 500 frames.
		Until(() => log.ToString().Contains("Player connected from 127.0.0.1:" + ((IPEndPoint)peer.Client.LocalEndPoint).Port));
		peer.Close();
		// After the socket closes, cleanup must be logged while the host's own ship stays.
		Until(() => log.ToString().Contains("Clean up after player"));
		Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
	}

	/// <summary>
	/// The first chat key press opens the input, the text is typed over one frame, and a second
	/// press sends it.
	/// </summary>
	void Chat(string text) {
		Key("chat");
		Input.Type(text);
		Frames(1);
		Key("chat");
	}

	[Fact]
	public void ChatShowsNewestFirstInTheSendersColourAndExpires() {
		Frames(1);
		Input.Click(580, 130);
		Frames(1);
		Host("Ace");
		Chat("hello");
		// The empty message must not be shown, so only two Ace lines are expected.
		Chat("");
		Chat("again");
		Frames(1);
		GUI.Control first = Drawn("Ace: again"), second = Drawn("Ace: hello");
		// The newest line is drawn at y 160, and the older one 30 lower.
		Assert.Equal(160, first.rect.y);
		Assert.Equal(190, second.rect.y);
		Assert.Equal(new Color(0, 0.75f, 0, 1).ToString(), second.color.ToString());
		Assert.Equal(2, GUI.drawn.FindAll(c => c.text.StartsWith("Ace: ")).Count);
		// After 1000 more frames even the newest line has expired.
		Frames(20 * 50);
		Assert.Null(Drawn("Ace: again"));
	}

	[Fact]
	public void MessagesSentInTheSameFrameLeaveInTheSameFrame() {
		Host("Ace");
		// Both messages are sent before any frame passes; once the count leaves 2 it must be 0,
		// never 1.
		Scene.network.networkView.RPC("SendChat", RPCMode.All, "a: one", 1f, 1f, 1f);
		Scene.network.networkView.RPC("SendChat", RPCMode.All, "b: two", 1f, 1f, 1f);
		int shown = 2;
		while(shown == 2) {
			Frames(1);
			shown = GUI.drawn.FindAll(c => c.text.Contains(": ")).Count;
		}
		Assert.Equal(0, shown);
	}
}
