// Small working replacement of the Product Advertising API: AWSManager's signed lookups answered
// from catalog.xml, and the covers under /images. AWS_SECRET_KEY sets the signing key.
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

AwsServer.Start(args.Length > 0 ? int.Parse(args[0]) : 8631).WaitForShutdown();

public static class AwsServer
{
    static readonly string folder = AppContext.BaseDirectory;
    static readonly string secretKey = Environment.GetEnvironmentVariable("AWS_SECRET_KEY") ?? "YOUR_AWS_SECRET_KEY";

    // Port 0 takes a free one; the app's Urls tell which.
    public static WebApplication Start(int port)
    {
        WebApplication app = WebApplication.Create();
        app.Urls.Add($"http://127.0.0.1:{port}");
        app.MapGet("/onca/xml", (HttpRequest request) => Answer(request, app.Urls.First() + "/images/"));
        app.MapGet("/images/{name}", (string name) =>
            File.Exists(folder + "images/" + name) ? Results.File(folder + "images/" + name, "image/png") : Results.NotFound());
        app.Start();
        return app;
    }

    static IResult Answer(HttpRequest request, string imageUrl)
    {
        // Signed: method, Host header, path and the other parameters as sent, sorted by name in byte order.
        string[] parameters = request.QueryString.Value.TrimStart('?').Split('&');
        string signature = parameters.FirstOrDefault(p => p.StartsWith("Signature=")) ?? "Signature=";
        string text = $"GET\n{request.Host}\n/onca/xml\n" +
            string.Join("&", parameters.Where(p => p != signature).OrderBy(p => p.Split('=')[0], StringComparer.Ordinal));
        byte[] hash = HMACSHA256.HashData(Encoding.ASCII.GetBytes(secretKey), Encoding.ASCII.GetBytes(text));
        // Only the signature is checked here, not the Timestamp or the access key, unlike the
        // service, which refuses expired requests and unknown keys.
        if (Uri.UnescapeDataString(signature.Substring("Signature=".Length)) != Convert.ToBase64String(hash)) return Error(403, "SignatureDoesNotMatch");

        IQueryCollection query = request.Query;
        XElement[] books = XElement.Load(folder + "catalog.xml").Elements().ToArray();
        if (query["Operation"] == "BrowseNodeLookup" && query["ResponseGroup"] == "TopSellers")
            return Xml(200, new XElement("BrowseNodeLookupResponse", new XElement("TopSellers",
                books.Where(b => (string)b.Attribute("BrowseNode") == query["BrowseNodeId"])
                    .Select(b => new XElement("TopSeller", new XElement("ASIN", (string)b.Attribute("ASIN")))))));
        // An Item carries only its ASIN and two image URLs, far less than the service's Medium
        // group returns.
        if (query["Operation"] == "ItemLookup" && query["ResponseGroup"] == "Medium")
            return Xml(200, new XElement("ItemLookupResponse", new XElement("Items",
                query["ItemId"].ToString().Split(',').SelectMany(id => books.Where(b => (string)b.Attribute("ASIN") == id)).Select(b =>
                    new XElement("Item", new XElement("ASIN", (string)b.Attribute("ASIN")),
                        from image in new[] { "MediumImage", "LargeImage" }
                        select new XElement(image, new XElement("URL", imageUrl + (string)b.Attribute(image))))))));
        return Error(400, "InvalidParameterValue");
    }

    static IResult Error(int status, string code) => Xml(status, new XElement("ErrorResponse", new XElement("Error", new XElement("Code", code))));

    static IResult Xml(int status, XElement body) => Results.Text(body.ToString(), "text/xml", Encoding.UTF8, status);
}
