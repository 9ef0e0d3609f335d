// Stand-in for the game's server: users in memory, rankings and coupons over HTTP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public sealed class Server : IDisposable
{
    class User
    {
        public string Name, UserID, Locale;
        public long Session;
        public string GoogleID, FacebookID, PictureURL;
        public int LoginType;
        public double Money;
        public int Gem, Roll, Ranking, Fame;
        public string Data;
    }

    /// <summary>The fields read from any of the protocol's bodies.</summary>
    class Request
    {
        public User User;
        public int RankingType, LoginType;
        public string Code, UserID;
    }

    class Coupon
    {
        public string Code;
        public int Gem, Roll;
    }

    static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        IncludeFields = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, User> users = new Dictionary<string, User>();
    readonly HashSet<string> usedCoupons = new HashSet<string>();
    List<Coupon> coupons;

    public Server(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        coupons = JsonSerializer.Deserialize<List<Coupon>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "coupons.json")), Options);
        listener.Start();
        Task.Run(Loop);
    }

    public void Dispose()
    {
        listener.Close();
    }

    void Loop()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                Reply(context);
            }
            catch (ObjectDisposedException)
            {
                // The listener answered it itself (a bodiless POST without Content-Length).
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    void Reply(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath.Trim('/');
        string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
        object answer = path == "version" ? "3" : Answer(path, JsonSerializer.Deserialize<Request>(body.Length > 0 ? body : "{}", Options));
        context.Response.StatusCode = answer == null ? 404 : 200;
        if (answer != null)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(answer as string ?? JsonSerializer.Serialize(answer, Options));
            context.Response.ContentType = answer is string ? "text/plain" : "application/json";
            context.Response.OutputStream.Write(bytes);
        }
        context.Response.Close();
    }

    const int LoginGoogle = 3;

    static string NewId()
    {
        return Guid.NewGuid().ToString("N").Substring(0, 10);
    }

    object Answer(string path, Request request)
    {
        User sent = Fix(request.User);
        User user = sent;
        switch (path)
        {
            case "user/signup":
            case "user/login":
                user = sent.LoginType == LoginGoogle && sent.GoogleID.Length > 0
                    ? users.Values.FirstOrDefault(u => u.GoogleID == sent.GoogleID)
                    : users.GetValueOrDefault(sent.UserID);
                if (user == null)
                {
                    user = sent;
                    user.UserID = NewId();
                    users[user.UserID] = user;
                }
                break;

            case "user/update":
            case "user/update/score":
                if (user.UserID.Length == 0)
                    user.UserID = NewId();
                users[user.UserID] = user;
                break;

            case "ranking":
                break;

            case "user/exist":
                string id = request.UserID ?? "";
                bool found = request.LoginType == LoginGoogle ? id.Length > 0 && users.Values.Any(u => u.GoogleID == id) : users.ContainsKey(id);
                return new { Valid = true, Version = "3", Tick = DateTime.UtcNow.Ticks, request.LoginType, UserID = id, IsNew = !found };

            case "user/coupon":
                Coupon coupon = coupons.FirstOrDefault(c => c.Code == request.Code);
                bool ok = coupon != null && usedCoupons.Add(sent.UserID + "|" + coupon.Code);
                return new
                {
                    Valid = true, Version = "3", Tick = DateTime.UtcNow.Ticks, User = sent, Code = request.Code ?? "",
                    Message = coupon == null ? "Unknown code" : ok ? "OK" : "Already used", Result = ok,
                    Gem = ok ? coupon.Gem : 0, Roll = ok ? coupon.Roll : 0, InAppPurchaseItem = "",
                };

            default:
                return null;
        }

        int type = request.RankingType;
        return new
        {
            Valid = true, Version = "3", Tick = DateTime.UtcNow.Ticks, User = user, Ranking = Rank(user, type),
            Friends = new object[0], Locale = user.Locale, RankingType = type,
        };
    }

    /// <summary>
    /// Type 0 (friends) is empty; type 3 ranks by battle wins, others by money; type 4 is the users
    /// around the caller. Sets the caller's Ranking: its 0-based rank, or for type 4 the first row's.
    /// </summary>
    List<object> Rank(User me, int type)
    {
        if (type == 0)
            return new List<object>();

        Func<User, double> score = type == 3 ? Wins : u => u.Money;
        List<User> sorted = users.Values.Where(u => u.UserID != me.UserID).Append(me).OrderByDescending(score).ToList();
        int index = sorted.IndexOf(me);
        int from = type == 4 ? Math.Max(0, index - 5) : 0;
        int count = type == 4 ? Math.Min(sorted.Count, index + 6) - from : 100;
        me.Ranking = type == 4 ? from : index;
        return sorted.Skip(from).Take(count).Select((u, i) => (object)new
        {
            u.Name, u.UserID, u.Locale, u.PictureURL, Money = score(u), Ranking = from + i,
        }).ToList();
    }

    static double Wins(User user)
    {
        try
        {
            using JsonDocument data = JsonDocument.Parse(user.Data);
            return data.RootElement.TryGetProperty("key_user_pvp", out JsonElement value)
                && int.TryParse(value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText(), out int wins) ? wins : 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    static User Fix(User user)
    {
        user ??= new User();
        user.Name ??= "";
        user.UserID ??= "";
        user.Locale ??= "";
        user.GoogleID ??= "";
        user.FacebookID ??= "";
        user.PictureURL ??= "";
        user.Data ??= "";
        return user;
    }
}
