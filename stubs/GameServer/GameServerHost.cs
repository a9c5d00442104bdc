// Stand-in game server for the game's API: answers NovelAPI's POST api_<name>.php calls from memory and data.json (comments kept per scenario and word), and serves the news icons and the gallery's asset files.
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Extensions.FileProviders;

namespace GameServer
{
    /// <summary>One entry of api_purchase_list's "items".</summary>
    public class Product
    {
        public string product_id { get; set; }
        public string item_type { get; set; }
        public string kind { get; set; }
        public int point { get; set; }
        public string body { get; set; }
    }

    /// <summary>One entry of api_start's "news"; published is Unix seconds (UTC).</summary>
    public class NewsItem
    {
        public string name { get; set; }
        public string message { get; set; }
        public string icon_link { get; set; }
        public long published { get; set; }
    }

    /// <summary>A present handed to every client whose since_id is below its id.</summary>
    public class PresentItem
    {
        public int id { get; set; }
        public int point { get; set; }
    }

    /// <summary>A comment on one word of a scenario; secret is its poster's (none for those of the data file).</summary>
    public class CommentItem
    {
        public int comment_id { get; set; }
        public string scenario_id { get; set; }
        public int word_id { get; set; }
        public string body { get; set; }
        public string style { get; set; }
        public string secret { get; set; }
    }

    /// <summary>The data file. URLs starting with "/" are answered on the server's own host.</summary>
    public class GameData
    {
        public int min_version { get; set; }
        public string store { get; set; }
        public bool safe_mode { get; set; }
        public List<Product> products { get; set; } = new List<Product>();
        public List<NewsItem> news { get; set; } = new List<NewsItem>();
        public List<PresentItem> presents { get; set; } = new List<PresentItem>();
        public List<CommentItem> comments { get; set; } = new List<CommentItem>();
    }

    public static class GameServerHost
    {
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
        };

        /// <summary>Builds and starts the server on url (e.g. http://127.0.0.1:0); the caller stops and disposes it.</summary>
        public static WebApplication Start(string url, string dataPath = null)
        {
            var app = Build(new[] { "--urls", url }, dataPath);
            app.Start();
            return app;
        }

        /// <summary>Builds the server with fresh state; dataPath defaults to data.json beside the assembly.</summary>
        public static WebApplication Build(string[] args, string dataPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var data = JsonSerializer.Deserialize<GameData>(File.ReadAllText(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json")), JsonOptions);
            // The news icons: the files of the "news" folder beside the assembly.
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "news")), RequestPath = "/novel/news" });
            // The CG gallery's remote root: its asset index and images, from the "sakuya_resource" folder.
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "sakuya_resource")), RequestPath = "/sakuya_resource" });
            app.Run(new Server(data).Handle);
            return app;
        }
    }

    class User
    {
        public string Language;
        public string DeviceId;
        public Dictionary<string, string> Hardware;
        public DateTime LastResume;
        public DateOnly? LastDailyCheck;
        public int Points;
        public List<KeyValuePair<string, string>> Contacts = new List<KeyValuePair<string, string>>();
    }

    /// <summary>A purchase the client reported: the store's receipt (body) and its signature (body2).</summary>
    class Purchase
    {
        public string Secret;
        public string ProductId;
        public string Signature;
    }

    class Server
    {
        static readonly HashSet<string> Endpoints = new HashSet<string> { "register", "hardware", "resume", "device_id", "purchase_list", "daily_check", "start", "contact", "purchase", "comment_view", "comment_post", "comment_ban" };

        readonly GameData data;
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();

        public Server(GameData data)
        {
            this.data = data;
        }

        public async Task Handle(HttpContext context)
        {
            var request = context.Request;
            // Outside the API only files are served: a file the server lacks is not found.
            if (!request.Path.StartsWithSegments("/novel/api"))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            IFormCollection form = FormCollection.Empty;
            Dictionary<string, object> reply;
            try
            {
                if (request.HasFormContentType)
                {
                    form = await request.ReadFormAsync();
                }
                reply = Answer(request.Path.Value, form, request.Scheme + "://" + request.Host);
            }
            catch (Exception e) when (e is InvalidDataException || e is IOException)
            {
                reply = Fail("bad form body: " + e.Message);
            }

            int.TryParse(Field(form, "since_id"), out var sinceId);
            var presents = data.presents.Where(p => p.id > sinceId).ToList();
            if (presents.Count > 0)
            {
                reply["present"] = presents;
            }
            await context.Response.WriteAsJsonAsync(reply, GameServerHost.JsonOptions);
        }

        Dictionary<string, object> Answer(string path, IFormCollection form, string host)
        {
            const string prefix = "/novel/api/api_";
            var name = path.StartsWith(prefix) && path.EndsWith(".php") ? path.Substring(prefix.Length, path.Length - prefix.Length - 4) : null;
            if (name == null || !Endpoints.Contains(name))
            {
                return Fail("unknown endpoint " + path);
            }
            var secret = Field(form, "secret");
            if (string.IsNullOrEmpty(secret))
            {
                return Fail("secret missing");
            }
            int.TryParse(Field(form, "version"), out var version);
            var update = version < data.min_version;

            lock (users)
            {
                users.TryGetValue(secret, out var user);
                if (name == "register")
                {
                    var first = user == null;
                    if (first)
                    {
                        user = users[secret] = new User();
                    }
                    user.Language = Field(form, "language");
                    return Ok("first", first, "update", update, "store", Url(data.store, host), "language", user.Language,
                        "unixtime", (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                }
                if (user == null)
                {
                    return Fail("not registered");
                }
                switch (name)
                {
                    case "hardware":
                        user.Hardware = form.ToDictionary(f => f.Key, f => f.Value.ToString());
                        return Ok();
                    case "resume":
                        user.LastResume = DateTime.UtcNow;
                        return Ok();
                    case "device_id":
                        user.DeviceId = Field(form, "device_id");
                        return Ok();
                    case "purchase_list":
                        return Ok("items", data.products);
                    case "daily_check":
                        if (!int.TryParse(Field(form, "point"), out var point))
                        {
                            return Fail("point missing");
                        }
                        var today = DateOnly.FromDateTime(DateTime.UtcNow);
                        if (user.LastDailyCheck == today)
                        {
                            return Fail("daily bonus already received today");
                        }
                        user.LastDailyCheck = today;
                        user.Points += point;
                        return Ok();
                    case "contact":
                        var email = Field(form, "email") ?? "";
                        var body = Field(form, "body") ?? "";
                        if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                        {
                            return Fail("bad email address");
                        }
                        if (body.Trim().Length == 0)
                        {
                            return Fail("empty message");
                        }
                        user.Contacts.Add(new KeyValuePair<string, string>(email, body));
                        return Ok();
                    case "purchase":
                        var productId = Field(form, "product_id");
                        var receipt = Field(form, "body");
                        var restore = Field(form, "restore") == "1";
                        var product = data.products.FirstOrDefault(p => p.product_id == productId);
                        if (product == null)
                        {
                            return Fail("unknown product " + productId);
                        }
                        if (string.IsNullOrEmpty(receipt))
                        {
                            return Fail("receipt missing");
                        }
                        if (purchases.TryGetValue(receipt, out var known))
                        {
                            // A receipt counts once; a restore may repeat the buyer's own receipt of a product that is kept (not consumed).
                            var again = restore && known.Secret == secret && known.ProductId == productId && product.item_type != "consumable";
                            return again ? Ok() : Fail("receipt already used");
                        }
                        purchases[receipt] = new Purchase { Secret = secret, ProductId = productId, Signature = Field(form, "body2") };
                        return Ok();
                    case "comment_view":
                        // global "1": everyone's comments on the scenario; otherwise the user's own.
                        var scenario = Field(form, "scenario_id");
                        var all = Field(form, "global") == "1";
                        var comments = data.comments.Where(c => c.scenario_id == scenario && (all || c.secret == secret));
                        return Ok("comment", comments.Select(c => new { c.comment_id, c.word_id, c.body, c.style }).ToList());
                    case "comment_post":
                        var text = (Field(form, "body") ?? "").Trim();
                        if (string.IsNullOrEmpty(Field(form, "scenario_id")) || !int.TryParse(Field(form, "word_id"), out var wordId))
                        {
                            return Fail("scenario_id or word_id missing");
                        }
                        if (text.Length == 0)
                        {
                            return Fail("empty comment");
                        }
                        var id = data.comments.Count == 0 ? 1 : data.comments.Max(c => c.comment_id) + 1;
                        data.comments.Add(new CommentItem { comment_id = id, scenario_id = Field(form, "scenario_id"), word_id = wordId, body = text, style = Field(form, "style"), secret = secret });
                        return Ok();
                    case "comment_ban":
                        int.TryParse(Field(form, "comment_id"), out var commentId);
                        return data.comments.RemoveAll(c => c.comment_id == commentId) > 0 ? Ok() : Fail("unknown comment");
                    default: // start
                        user.Language = Field(form, "language") ?? user.Language;
                        var news = data.news.Select(n => new NewsItem { name = n.name, message = n.message, icon_link = Url(n.icon_link, host), published = n.published });
                        return Ok("update", update, "safe_mode", data.safe_mode, "news", news.ToList());
                }
            }
        }

        static string Field(IFormCollection form, string key)
        {
            return form.TryGetValue(key, out var value) ? value.ToString() : null;
        }

        static string Url(string url, string host)
        {
            return url != null && url.StartsWith("/") ? host + url : url;
        }

        static Dictionary<string, object> Ok(params object[] pairs)
        {
            var reply = new Dictionary<string, object> { ["result"] = true };
            for (var i = 0; i < pairs.Length; i += 2)
            {
                reply[(string)pairs[i]] = pairs[i + 1];
            }
            return reply;
        }

        static Dictionary<string, object> Fail(string error)
        {
            return new Dictionary<string, object> { ["result"] = false, ["error"] = error };
        }
    }
}
