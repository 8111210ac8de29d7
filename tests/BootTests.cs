using UnityEngine;
using TALNETRO;
using Xunit;

public class BootTests : EngineTest
{
	static bool FirstPanel()
	{
		// Either panel counts as past login; these tests do not pin which one a guest sees first.
		return PanelManager.Instance.type == PANEL.FIRST_TUTORIAL || PanelManager.Instance.type == PANEL.GAME_SELECTION;
	}

	[Fact]
	public void FirstLaunchRegistersReachesMainAndLogsInAGuest()
	{
		Assert.NotNull(ServerUrl);
		Assert.False(NetworkCommunication.Instance.registered);
		SceneManager shell = FirstScene(new GameInfo[0], Asset(ASSET.DIALOG), Asset(ASSET.DAILY));

		// PANEL.NONE means the shell has not opened a panel yet; the wait is bounded at 600
		// frames.
		Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.MAIN && PanelManager.Instance.type != PANEL.NONE, 600));
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
		// The app id is stored before any login, so registration happens on first launch itself.
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("BigTimeAppID", string.Empty));

		// The login choice panel is not written: the player takes its guest button.
		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(FirstPanel, 600));
		Assert.Equal(SCENE.MAIN, shell.currentScene);
		Assert.True(NetworkCommunication.Instance.registered);
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("BigTimeUserID", string.Empty));
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("BigTimeUserAccessToken", string.Empty));
		Assert.Equal(1, PlayerPrefs.GetInt("BigTimeGuestUser", 0));
	}

	[Fact]
	public void GuestLogsInAgainAfterTheSessionExpired()
	{
		Popup popup = Foreground();
		BootToMenu(true);
		// Past the login panels, where an expiry resets the session without the popup.
		PanelManager.Instance.OpenPanel(PANEL.ACCOUNT);
		// A token the server will not accept, so the next request reports the session as expired.
		PlayerPrefs.SetString("BigTimeUserAccessToken", "stale");
		NetworkCommunication.Instance.GetUserInfo();
		Assert.True(StandInPlayer.RunUntil(() => popup.gameObject.activeSelf, FRAMES), "no session popup");
		popup.ClickButton1();
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);

		LoginManager.Instance.LoginUser(LOGIN_TYPE.GUEST, null, false);
		Assert.True(StandInPlayer.RunUntil(FirstPanel, 600));
	}

	[Fact]
	public void OfflineFirstLaunchTakesTheBuiltInBundleVersionAndAsksHowToLogIn()
	{
		Application.internetReachability = NetworkReachability.NotReachable;
		Assert.False(NetworkCommunication.Instance.registered);
		SceneManager shell = FirstScene(new GameInfo[0], Asset(ASSET.DIALOG), Asset(ASSET.DAILY));

		Assert.True(StandInPlayer.RunUntil(() => shell.currentScene == SCENE.MAIN && PanelManager.Instance.type != PANEL.NONE, 600));
		Assert.Equal(PANEL.LOGIN_CHOICE, PanelManager.Instance.type);
		Assert.False(NetworkCommunication.Instance.isOnline);
		// With no network the built-in bundle version is written; the -1 default would show
		// nothing was written.
		Assert.Equal(13, PlayerPrefs.GetInt("BigTimeBundleVersion", -1));
		// No app id without the network: registration never completed.
		Assert.Equal(string.Empty, PlayerPrefs.GetString("BigTimeAppID", string.Empty));
	}
}
