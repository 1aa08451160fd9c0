// Stand-in for the cloud file server of SavesMonitor (upload and download by path): keeps uploaded files in a
// folder and hands them back, on loopback at a free port. Run it and set GAME_FILE_SERVER to the address it prints.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;

public class FileServer
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _folder;
    public readonly string Address;

    public FileServer(string folder)
    {
        _folder = Directory.CreateDirectory(folder).FullName;
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        _listener.Prefixes.Add(Address);
        _listener.Start();
        _listener.BeginGetContext(Serve, null);
    }

    public void Stop() => _listener.Close();

    // An upload (.../upload) stores the body under the path named in the Dropbox-API-Arg header; any other
    // request hands back the file at that path, or 409 when there is none.
    private void Serve(IAsyncResult result)
    {
        HttpListenerContext context;
        try { context = _listener.EndGetContext(result); } catch (ObjectDisposedException) { return; }
        _listener.BeginGetContext(Serve, null);
        var path = JsonDocument.Parse(context.Request.Headers["Dropbox-API-Arg"] ?? "{\"path\":\"\"}").RootElement.GetProperty("path").GetString();
        var file = Path.Combine(_folder, Path.GetFileName(path));
        using (var response = context.Response)
            if (context.Request.Url.AbsolutePath.EndsWith("/upload"))
                using (var stored = File.Create(file)) context.Request.InputStream.CopyTo(stored);
            else if (File.Exists(file))
                using (var stored = File.OpenRead(file)) stored.CopyTo(response.OutputStream);
            else
                response.StatusCode = 409;
    }

    public static void Main(string[] args)
    {
        var server = new FileServer(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "file-server"));
        Console.WriteLine("GAME_FILE_SERVER=" + server.Address + " (files in " + server._folder + "); Enter stops");
        Console.ReadLine();
        server.Stop();
    }
}
