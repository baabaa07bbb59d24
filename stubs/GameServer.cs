// Plain stand-in for the game server, which is not rebuilt: answers WebAPI's two requests on a
// loopback address. The example and the tests start it; the game's code does not.
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class GameServer {
	public const int FullStamina = 100;

	public static HttpListener start(string url) {
		var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		Task.Run(() => {
			while (true) { answer(listener.GetContext()); }
		});
		return listener;
	}

	static void answer(HttpListenerContext context) {
		var request = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
		object reply;
		if (context.Request.Url.AbsolutePath.EndsWith("/editUserName")) {
			string name = (string)request["name"];
			reply = name.Length > 10 ? "なまえは10文字までだよ" : new { name };
		} else {
			reply = new { stamina = FullStamina };
		}
		context.Response.StatusCode = reply is string ? 400 : 200;
		var body = Encoding.UTF8.GetBytes(reply as string ?? JsonConvert.SerializeObject(reply));
		context.Response.OutputStream.Write(body);
		context.Response.Close();
	}
}
