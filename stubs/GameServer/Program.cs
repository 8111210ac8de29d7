// Stands in for the game's REST server: an HttpListener on 127.0.0.1 that answers the client's form POSTs.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace GameServer
{
	/// <summary>
	/// Usage: GameServer &lt;port&gt; [drawCycleSeconds]. Every route lives under /wgr/rest, as the
	/// client's restDomain builds it. Requests are handled one at a time; state is in memory only.
	/// </summary>
	public static class Program
	{
		private const string PREFIX = "/wgr/rest";

		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: GameServer <port> [drawCycleSeconds]");
				return 2;
			}
			long cycle = args.Length > 1 ? long.Parse(args[1]) : 86400;
			ServerState state = new ServerState(cycle);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + PREFIX);

			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				try
				{
					Handle(state, ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					try
					{
						Write(ctx, ServerState.Code(500, 500));
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private static void Handle(ServerState state, HttpListenerContext ctx)
		{
			string body;
			using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			NameValueCollection form = HttpUtility.ParseQueryString(body);
			form.Add(HttpUtility.ParseQueryString(ctx.Request.Url.Query));

			string path = ctx.Request.Url.AbsolutePath;
			ServerState.Reply reply;
			if (!path.StartsWith(PREFIX))
			{
				reply = ServerState.Code(404, 404);
			}
			else
			{
				lock (state)
				{
					reply = state.Handle(path.Substring(PREFIX.Length), form);
				}
			}
			Write(ctx, reply);
			Console.WriteLine(ctx.Request.HttpMethod + " " + path + " -> " + reply.Status + " " + (reply.Body.Length > 160 ? reply.Body.Substring(0, 160) + "..." : reply.Body));
		}

		private static void Write(HttpListenerContext ctx, ServerState.Reply reply)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
			ctx.Response.StatusCode = reply.Status;
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.OutputStream.Close();
		}
	}
}
