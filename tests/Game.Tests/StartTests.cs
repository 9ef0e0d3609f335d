// Tests of the start, the sign-ins and the save.
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    public StartTests(Game game) : base(game) { }

    [Fact]
    public void SplashLoadingVersionGuestBoard_OfflineRetries()
    {
        Assert.True(game.LoadingAt >= 2f);
        Assert.Equal(Text("message_network_unreachable"), game.OfflineMessage);
        Assert.True(game.Logged("DK: FN CheckVersion").Count >= 2);
        Assert.NotEmpty(game.Logged("DK: FN Login"));
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(UserData.LOGIN_GUEST, game.StartLoginType);
        Assert.Equal(UserDataManager.GetCountryCode() + UserDataManager.GetUniqueCode(), game.StartName);
        Assert.Equal(24, GamePanel.Instance.tmRooms.GetComponentsInChildren<UIRoom>().Length);
        Assert.Equal(1, GamePanel.Instance.tmRooms.GetComponentsInChildren<UIRoom>()[0].Type);
    }

    [Fact]
    public void GoogleSignInInOptions_AccountCheck_LogoutAndLoadingButton()
    {
        string id = User.ID;
        var board = GamePanel.Instance;
        OptionPopup.Instance.Show();
        OptionPopup.Instance.OnBtnGoogleLogin();
        Until(() => User.LoginType == UserData.LOGIN_GOOGLE);
        string google = GooglePlayManager.Instance.player.playerId;
        Assert.Equal(google, User.GoogleID);
        Assert.False(OptionPopup.Instance.Visible);
        Assert.Same(UserData.Image, GamePanel.Instance.imgProfile.texture);
        Assert.Equal(UserData.LOGIN_GOOGLE, UserData.LastLogin);
        // The check found no account, so the game sent one: asked again, the server knows it.
        Until(() => !Ask<pCheckExist>(done => UserController.CheckExist(new pCheckExist { LoginType = UserData.LOGIN_GOOGLE, UserID = google }, r => done((pCheckExist)r))).IsNew);

        // Logout goes back to loading; offline there, its version check waits on the message while the
        // Google button signs in.
        Engine.Reachability = NetworkReachability.NotReachable;
        OptionPopup.Instance.Show();
        OptionPopup.Instance.OnBtnGoogleLogout();
        Until(() => SceneManager.GetActiveScene().buildIndex == 0 && MessagePopup.Instance.Visible);
        Assert.Equal(UserData.LOGIN_NONE, User.LoginType);
        Assert.False(GooglePlayConnection.Instance.IsConnected);
        Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Find<LoadingPanel>().OnBtnClicked(0);
        Until(Game.OnBoard);
        Assert.NotSame(board, GamePanel.Instance);
        Assert.Equal(id, User.ID);
        Assert.Equal(google, User.GoogleID);
        Assert.Equal(UserData.LOGIN_GOOGLE, User.LoginType);

        // Online, logout's loading signs in as a new guest (once the answers on the way are in).
        Run(1);
        OptionPopup.Instance.OnBtnGoogleLogout();
        Until(() => SceneManager.GetActiveScene().buildIndex == 0);
        Until(Game.OnBoard);
        Assert.Equal(UserData.LOGIN_GUEST, User.LoginType);
        Assert.NotEqual(id, User.ID);
        Assert.Equal("", User.GoogleID);

        // Signed in again in options, the known account comes back through loading, with no guest's login beside it.
        Run(1);
        OptionPopup.Instance.OnBtnGoogleLogin();
        Until(() => SceneManager.GetActiveScene().buildIndex == 0);
        Until(Game.OnBoard);
        Run(1);
        Assert.Equal(UserData.LOGIN_GOOGLE, User.LoginType);
        Assert.Equal(id, User.ID);
        Assert.Equal(google, User.GoogleID);
    }

    [Fact]
    public void DataSentWithUpdate_RestoredAtLogin()
    {
        string id = User.ID;
        int type = User.LoginType, gem = User.Gem + 7;
        User.Mission[2] = 41;
        User.Gem = gem;
        Run(0.5f);
        var sent = Ask<pBase>(done => UserController.Update(new pBase(), r => done((pBase)r)));
        Assert.Equal(gem, sent.User.Gem);
        Assert.Contains("\"key_user_mission_02\":\"41\"", sent.User.Data);

        // A restart with local storage wiped: the stored id logs in and the server's data comes back.
        UserDataManager.Reset();
        Assert.Equal(0, User.Gem + User.Mission[2]);
        User.ID = id;
        User.LoginType = type;
        Ask<pBase>(done => UserController.Login(new pBase(), r => { User.SetData(((pBase)r).User); done((pBase)r); }));
        User.LoginType = type;
        Assert.Equal(id, User.ID);
        Assert.Equal(gem, User.Gem);
        Assert.Equal(41, User.Mission[2]);
    }
}
