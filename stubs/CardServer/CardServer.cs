// Stand-in for the card feed and card details servers named in downloadCards.cs and
// DetailsView.cs, which can't be had here. A small HTTP server on 127.0.0.1 only; the gadget
// reaches it as its HTTP proxy (http_proxy), so requests carry the absolute URL. It serves from
// its data file, written in the cards dataset's XML form (<cards><c>…</c><cardDesc>…</cardDesc></cards>):
//   …/Finance/rss/carddb.xml             the c rows
//   …/Finance/rss/carddetails.php?id=N   the cardDesc row whose id is N (none for an unknown id)
//   the image URLs of the data (m)       a blank PNG
//   anything else                        404
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

public class CardServer
{
    private XmlDocument data = new XmlDocument();
    private byte[] blankImage;
    private TcpListener listener;

    public CardServer(string dataFile)
    {
        data.Load(dataFile);
        using (Bitmap bitmap = new Bitmap(43, 28))
        using (MemoryStream ms = new MemoryStream())
        {
            bitmap.Save(ms, ImageFormat.Png);
            blankImage = ms.ToArray();
        }
    }

    /// <summary>Starts listening on 127.0.0.1; port 0 takes a free one. Returns the port.</summary>
    public int Start(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Thread thread = new Thread(Accept);
        thread.IsBackground = true;
        thread.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        listener.Stop();
    }

    private void Accept()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (SocketException)
            {
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(Handle, client);
        }
    }

    private void Handle(object state)
    {
        using (TcpClient client = (TcpClient)state)
        using (NetworkStream stream = client.GetStream())
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string requestLine = reader.ReadLine();
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            if (requestLine == null)
                return;

            string[] parts = requestLine.Split(' ');
            string contentType = null;
            byte[] body = parts.Length > 1 ? Answer(parts[1], out contentType) : null;
            string status = "200 OK";
            if (body == null)
            {
                status = "404 Not Found";
                contentType = "text/plain";
                body = Encoding.ASCII.GetBytes("Not found");
            }
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + contentType +
                "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }
    }

    /// <summary>The body served for a request target (absolute or a path), or null for 404.</summary>
    public byte[] Answer(string target, out string contentType)
    {
        Uri uri = new Uri(new Uri("http://localhost/"), target);
        contentType = "text/xml; charset=utf-8";
        if (uri.AbsolutePath.EndsWith("/Finance/rss/carddb.xml"))
        {
            return Document("c");
        }
        if (uri.AbsolutePath.EndsWith("/Finance/rss/carddetails.php"))
        {
            string id = null;
            foreach (string pair in uri.Query.TrimStart('?').Split('&'))
            {
                if (pair.StartsWith("id="))
                    id = Uri.UnescapeDataString(pair.Substring(3));
            }
            return Document("cardDesc[id='" + (id == null ? "" : id.Replace("'", "")) + "']");
        }
        foreach (XmlNode image in data.SelectNodes("/cards/c/m"))
        {
            if (image.InnerText == uri.AbsoluteUri)
            {
                contentType = "image/png";
                return blankImage;
            }
        }
        return null;
    }

    private byte[] Document(string rows)
    {
        StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<cards>\n");
        foreach (XmlNode row in data.SelectNodes("/cards/" + rows))
        {
            xml.Append(row.OuterXml).Append('\n');
        }
        xml.Append("</cards>\n");
        return Encoding.UTF8.GetBytes(xml.ToString());
    }

    public static void Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("USAGE: CardServer.exe port [dataFile]");
            Environment.Exit(1);
        }
        string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cards.xml");
        int port = new CardServer(dataFile).Start(int.Parse(args[0]));
        Console.WriteLine("CardServer listening on 127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }
}
