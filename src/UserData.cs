/*
 * Defines the request and response bodies exchanged with the game server and the static controller
 * that sends them. Each pBase or pCoupon builds a pUser that copies the current user, including
 * the serialized save, at construction time. UserController sends a body through Send, parses the
 * JSON reply with JsonUtility, updates UserData.Current, and for ranking replies merges the list
 * into a cache of five lists indexed by ranking type before calling the handler. SortRanking keeps
 * that cache ordered by Money and records where the current user stands.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//  httpで送受信する protocolの データなんよ


[Serializable]
public class pUser
{
    public string Name;
    public string UserID;
    public string Locale;
    public long Session;
    public string GoogleID;
    public string FacebookID;
    public string PictureURL;
    public int LoginType;
    public double Money;
    public int Gem;
    public int Roll;
    public int Ranking;
    public int Fame;
    public string Data;
    public pUser()
    {
        // Every field is a snapshot of UserData.Current when the body is built, so changes made
        // afterwards are not sent.
        Name = UserData.Current.Name;
        UserID = UserData.Current.ID;
        Locale = UserData.Current.Locale;
        GoogleID = UserData.Current.GoogleID;
        // PictureURL is filled only for Google logins; other login types leave it null.
        if (UserData.Current.LoginType == UserData.LOGIN_GOOGLE)
            PictureURL = SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.player.iconImageUrl;

        FacebookID = UserData.Current.FacebookID;
        LoginType = UserData.Current.LoginType;
        Money = UserData.Current.Money;
        Gem = UserData.Current.Gem;
        Roll = UserData.Current.Rolls;
        Ranking = UserData.Current.Ranking;
		Fame = UserData.Current.Fame;
        Session = UserData.Current.Session;
        Data = UserData.Current.Serialize();
    }
}

[Serializable]
public class pRanking
{
    public delegate void OnLoadComplete(pRanking ranking);
    public string Name;
    public string UserID;
    public string Locale;
    public string PictureURL;
    public Texture2D Photo;
    public double Money;
    public int Ranking;
    public void LoadProfile(OnLoadComplete onLoadComplete)
    {
        // Without a picture URL nothing is downloaded and the callback is never called.
        if (string.IsNullOrEmpty(PictureURL)) return;

        ResourceCache.DownloadImage(PictureURL, delegate (Texture2D texture)
         {
             Photo = texture;

             if (onLoadComplete != null)
                 onLoadComplete(this);
         });
    }
}

[Serializable]
public class pFriend
{
    public string UserID;
    public string FacebookID;

    public pFriend(string userID, string facebookID)
    {
        UserID = userID;
        FacebookID = facebookID;
    }
}

public class pBase : BaseProtocol
{
    public pUser User = new pUser();
    public List<pRanking> Ranking = null;
    public List<pFriend> Friends = null;

    public string Locale = null;
    /// <summary>
    /// Defaults to RankingPanel.RankingType at construction; the reply's value picks which cached
    /// list SortRanking fills.
    /// </summary>
    public int RankingType = RankingPanel.RankingType;
}

public class pCoupon : BaseProtocol
{
    public pUser User = new pUser();
    public string Code;

    //Score
    public string Message;
    public bool Result;

    //Useable
    public int Gem;
    public int Roll;
    public string InAppPurchaseItem;

}

public class pCheckExist : BaseProtocol
{
    public int LoginType;
    public string UserID;
    public bool IsNew;
}

public class UserController : BaseController
{
    public delegate void OnRankingChanged();

    /// <summary>
    /// One cached list per ranking type 0 to 4, indexed by RankingPanel.RankingType.
    /// </summary>
    static List<pRanking>[] ranking = new List<pRanking>[] { new List<pRanking>(), new List<pRanking>(), new List<pRanking>(), new List<pRanking>(), new List<pRanking>() };

    /// <summary>
    /// Position of the current user in the last sorted ranking list.
    /// </summary>
    public static int UserIndex { get; private set; }
    public static int StartRanking { get; private set; }

    public static List<pRanking> Ranking
    {
        get
        {
            return ranking[RankingPanel.RankingType];
        }
        private set
        {
            ranking[RankingPanel.RankingType] = value;

            if (onRankingChanged != null)
                onRankingChanged();
        }
    }

    public static OnRankingChanged onRankingChanged;

    public static void SignUp(pBase param, OnProtocolResponseHandler handler)
    {
        Send("user/signup", param, (request) =>
        {
            pBase data = JsonUtility.FromJson<pBase>(request.response.Text);

            // Sign-up keeps only the user id from the reply.
            UserData.Current.ID = data.User.UserID;

            if (handler != null)
                handler(data);
        });
    }

    public static void Login(pBase param, OnProtocolResponseHandler handler)
    {
        Send("user/login", param, (request) =>
        {
            pBase data = JsonUtility.FromJson<pBase>(request.response.Text);

            UserData.Current.ID = data.User.UserID;
            // Login also stores the session and starting rank before merging the ranking list.
            UserData.Current.Session = data.User.Session;

            StartRanking = data.User.Ranking;
            SortRanking(data.RankingType, data.Ranking);

            if (handler != null)
                handler(data);
        });
    }

    public static void UpdateScore(pBase param, OnProtocolResponseHandler handler)
    {
        Send("user/update/score", param, (request) =>
        {
            pBase data = JsonUtility.FromJson<pBase>(request.response.Text);

            UserData.Current.ID = data.User.UserID;
            // Score updates refresh the user id and starting rank but not the session.
            StartRanking = data.User.Ranking;
            
            SortRanking(data.RankingType, data.Ranking);

            if (data.RankingType == 0)
            {
                // For ranking type 0 the reply must carry Friends; each friend known locally by
                // Facebook id gets its server user id, and unknown ones are ignored.
                for (int i = 0; i < data.Friends.Count; i++)
                {
                    if (UserData.Current.Friends.ContainsKey(data.Friends[i].FacebookID))
                    {
                        UserData.Current.Friends[data.Friends[i].FacebookID].UserID = data.Friends[i].UserID;
                    }
                }
            }

            if (handler != null)
                handler(data);
        });
    }

    static void SortRanking(int rankingType, List<pRanking> list)
    {
        List<pRanking> result = ranking[rankingType];

        // An empty or null list keeps the previous cache, so a reply without rankings still
        // re-sorts the old entries.
        if (list != null && list.Count > 0)
        {
            result = ranking[rankingType] = list;
        }

        bool existed = false;
        for (int i = 0; i < result.Count; i++)
        {
            if (result[i].UserID.CompareTo(UserData.Current.ID) == 0)
            {
                // Outside type 3 the user's entry shows local Money rather than the server value.
                if (rankingType != 3)
                    result[i].Money = UserData.Current.Money;
                existed = true;
                break;
            }
        }

        // Type 4 adds the user with the current game score when the server list lacks them.
        if (rankingType == 4 && existed == false)
        {
            pRanking rank = new pRanking();
            rank.PictureURL = UserData.Current.PictureURL;
            rank.Name = UserData.Current.Name;
            rank.UserID = UserData.Current.ID;
            rank.Locale = UserData.Current.Locale;
            rank.Money = GamePanel.Instance.Score;
            result.Add(rank);
        }

        // Sorts by Money, highest first; List.Sort is not stable, so equal scores can change
        // order.
        result.Sort(delegate (pRanking x, pRanking y)
        {
            return y.Money.CompareTo(x.Money);
        });

        // UserIndex and UserData.Current.Ranking are zero-based positions; e.g. Money 50, 200 and
        // 120 with the user at 120 sorts to 200, 120, 50 and gives 1. If the user is absent,
        // UserIndex stays 0 and Ranking keeps its old value.
        UserIndex = 0;
        for (int i = 0; i < result.Count; i++)
        {
            if (result[i].UserID.CompareTo(UserData.Current.ID) == 0)
            {
                UserData.Current.Ranking = i;
                UserIndex = i;
                break;
            }
        }

        if (onRankingChanged != null)
            onRankingChanged();
    }

    public static void IAP(pIAP param, OnProtocolResponseHandler handler)
    {
        // IAP checks go to a separate base address with the iap/google path; the reply is parsed
        // only when a handler is given.
        Send("http://iap.example/", "iap/google", param, (request) =>
        {
            if (handler != null)
            {
                pIAP data = JsonUtility.FromJson<pIAP>(request.response.Text);
                handler(data);
            }
        });
    }

    public static void Clear()
    {
        // Empties the five cached lists in place and drops every ranking listener.
        if (ranking != null)
        {
            ranking[0].Clear();
            ranking[1].Clear();
            ranking[2].Clear();
            ranking[3].Clear();
            ranking[4].Clear();
        }

        onRankingChanged = null;
    }

    public static void CouponCheck(pCoupon param, OnProtocolResponseHandler handler)
    {
        Send("user/coupon", param, (request) =>
        {
            if (handler != null)
            {
                // Coupon and existence checks only parse the reply when a handler is given and
                // change no local state.
                pCoupon data = JsonUtility.FromJson<pCoupon>(request.response.Text);
                handler(data);
            }
        });
    }

    public static void CheckExist(pCheckExist param, OnProtocolResponseHandler handler)
    {
        Send("user/exist", param, (request) =>
        {
            if (handler != null)
            {
                pCheckExist data = JsonUtility.FromJson<pCheckExist>(request.response.Text);
                handler(data);
            }
        });
    }

    public static void Update(pBase param, OnProtocolResponseHandler handler)
    {
        Send("user/update", param, (request) =>
        {
            pBase data = JsonUtility.FromJson<pBase>(request.response.Text);

            UserData.Current.ID = data.User.UserID;

            StartRanking = data.User.Ranking;

            SortRanking(data.RankingType, data.Ranking);

            if (handler != null)
            {
                // The handler receives a second parse of the reply, a separate object from the one
                // merged into the cache.
                pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
                handler(result);
            }
        });
    }

    public static void GetRanking(pBase param, OnProtocolResponseHandler handler)
    {
        Send("ranking", param, (request) =>
        {
            pBase data = JsonUtility.FromJson<pBase>(request.response.Text);

            UserData.Current.ID = data.User.UserID;

            StartRanking = data.User.Ranking;

            SortRanking(data.RankingType, data.Ranking);

            if (data.RankingType == 0)
            {
                for (int i = 0; i < data.Friends.Count; i++)
                {
                    if (UserData.Current.Friends.ContainsKey(data.Friends[i].FacebookID))
                    {
                        UserData.Current.Friends[data.Friends[i].FacebookID].UserID = data.Friends[i].UserID;
                    }
                }
            }

            if (handler != null)
            {
                // As in Update, the handler gets its own parse of the reply.
                pBase result = JsonUtility.FromJson<pBase>(request.response.Text);
                handler(result);
            }
        });
    }

    public static void Version(OnProtocolResponseHandler handler)
    {
        Send("version", new BaseProtocol(), (request) =>
        {
            if (handler != null)
            {
                BaseProtocol data = new BaseProtocol();
                // The version reply is plain text stored in Version, not parsed as JSON.
                data.Version = request.response.Text;
                handler(data);
            }
        });
    }
}
