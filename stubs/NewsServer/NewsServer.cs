// Stand-in for the game's content hosts (the news feed, the world of the week and the social media
// data the main menu downloads, and the pictures they point at): an HTTP server on loopback that
// serves each path its content. The engine stand-in sends the requests for those hosts here
// (EngineHost.RedirectWebHost). What it serves by default:
//   /news_EN.bson                           the news feed: BSON {items: {<key>: {size, column, action, title, ...}}}
//   /worldoftheweek.json                    {creationDate, owner, worldName}
//   /examplegamenews/socialmediadata.json   the social page's links and its video (SocialMediaData)
//   any other path ending .jpg or .png      a picture (a 1x1 PNG)
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using Kernys.Bson;

namespace LocalNewsServer
{
    public class NewsServer
    {
        public const int DefaultPort = 10003;
        public const string WorldOfTheWeek = "WEEKWORLD";
        public const string VideoLink = "https://www.youtube.com/watch?v=example-video";

        // A 1x1 transparent PNG.
        private static readonly byte[] picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public readonly int port;

        private readonly object contentLock = new object();
        private readonly Dictionary<string, byte[]> content = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, Func<string, string>> answers = new Dictionary<string, Func<string, string>>();
        private readonly List<string> requested = new List<string>();
        private HttpListener listener;
        private volatile bool running;

        public NewsServer(int port)
        {
            this.port = port;
            SetNews(DefaultNews());
            Serve("/worldoftheweek.json", "{\"creationDate\":" + DateTime.UtcNow.AddDays(-30).Ticks + ",\"owner\":\"BUILDER\",\"worldName\":\"" + WorldOfTheWeek + "\"}");
            Serve("/examplegamenews/socialmediadata.json", "{\"videoThumbnail\":\"https://img.youtube.com/vi/example-video/1.jpg\",\"videoLink\":\"" + VideoLink + "\"}");
        }

        // Setting: NEWS_SERVER_PORT (default 10003).
        public static NewsServer FromSettings()
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("NEWS_SERVER_PORT"), out port))
            {
                port = DefaultPort;
            }
            return new NewsServer(port);
        }

        public string BaseUrl => "http://127.0.0.1:" + port;

        // The news items, each a BSON object with the keys the news buttons read; keyed by their order.
        public static BSONObject NewsItem(int size, int column, int action, string title, string longText)
        {
            return new BSONObject
            {
                ["size"] = size.ToString(), ["column"] = column.ToString(), ["action"] = action.ToString(),
                ["title"] = title, ["shortText"] = title, ["footerText"] = string.Empty, ["longText"] = longText,
                ["popupTitle"] = title, ["bannerText"] = string.Empty, ["linkUrl"] = "https://news.example/" + column,
                ["imageName"] = "-", ["imageUrl"] = "https://news.example/images/" + column + ".png"
            };
        }

        private static List<BSONObject> DefaultNews()
        {
            return new List<BSONObject>
            {
                NewsItem(3, 1, 2, "Welcome", "Build your world, meet your friends."),
                NewsItem(2, 2, 1, "New items", "New item packs in the shop."),
                NewsItem(1, 3, 0, "Forum", "Talk with the others on the forum.")
            };
        }

        public void SetNews(List<BSONObject> items)
        {
            BSONObject feedItems = new BSONObject();
            for (int i = 0; i < items.Count; i++)
            {
                feedItems["item" + i] = items[i];
            }
            Serve("/news_EN.bson", SimpleBSON.Dump(new BSONObject { ["items"] = feedItems }));
        }

        public void Serve(string path, string text)
        {
            Serve(path, Encoding.UTF8.GetBytes(text));
        }

        public void Serve(string path, byte[] body)
        {
            lock (contentLock)
            {
                content[path] = body;
            }
        }

        // A path whose content is the answer to the request's body (a service rather than a file).
        public void Serve(string path, Func<string, string> answer)
        {
            lock (contentLock)
            {
                answers[path] = answer;
            }
        }

        // The paths asked for so far.
        public List<string> GetRequested()
        {
            lock (contentLock)
            {
                return new List<string>(requested);
            }
        }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            running = true;
            new Thread(ServeLoop) { IsBackground = true, Name = "NewsServer" }.Start();
            Log("listening on " + BaseUrl);
        }

        public void Stop()
        {
            running = false;
            listener?.Close();
            Log("stopped");
        }

        private static void Log(string text)
        {
            Console.WriteLine("[NewsServer] " + text);
        }

        private void ServeLoop()
        {
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                string path = context.Request.Url.AbsolutePath;
                byte[] body;
                Func<string, string> answer;
                lock (contentLock)
                {
                    requested.Add(path);
                    answers.TryGetValue(path, out answer);
                    if (!content.TryGetValue(path, out body) && (path.EndsWith(".jpg") || path.EndsWith(".png")))
                    {
                        body = picture;
                    }
                }
                try
                {
                    if (answer != null)
                    {
                        using (var reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            body = Encoding.UTF8.GetBytes(answer(reader.ReadToEnd()));
                        }
                    }
                    if (body == null)
                    {
                        context.Response.StatusCode = 404;
                    }
                    else
                    {
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
