/*
 * Runs the shelf scene against the stub server and the stub engine. Frames are driven by hand, and
 * the tests check covers, sight sounds, the console, hand movement, followers and mesh rebuilds.
 * The static constructor starts the server once on a free port and makes it HttpClient's default
 * proxy, so WWW downloads go to it. Each test builds a fresh ShelfScene, which clears the engine,
 * then runs frames until a condition holds or the time is up.
 */
using System.Net;
using System.Xml;
using UnityEngine;
using Xunit;

// The engine's scene, input and log are static, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ShelfTests
{
    // stubs/AwsServer on a free port, reached through the proxy setting as WWW reaches it.
    static ShelfTests() => HttpClient.DefaultProxy = new WebProxy(AwsServer.Start(0).Urls.First());

    static void RunFrames(float seconds, Func<bool> done = null)
    {
        float end = Time.realtimeSinceStartup + seconds;
        // At least one frame runs. The loop stops once the time is over or done returns true, so a
        // null done runs for the full time.
        do { Engine.RunFrame(); Thread.Sleep(10); } while (Time.realtimeSinceStartup < end && done?.Invoke() != true);
    }

    static Texture Cover(GameObject part) => part.GetComponent<Renderer>().material.mainTexture;

    [Fact]
    public void InitializeEndsWithAnItemForEachTopSeller()
    {
        ShelfScene scene = new(false, false);
        RunFrames(20, () => scene.BookData.BookdataList.Count > 0);
        XmlDocument result = new();
        result.LoadXml(AWSManager.Result);
        // Result holds the raw lookup response, which must list four Item elements.
        Assert.Equal(4, result.GetElementsByTagName("Item").Count);
    }

    [Fact]
    public async Task AUrlWhoseSignatureDoesNotFitIsRefused()
    {
        string url = AWSManager.GetRequestURL("ItemId=B000000001&Operation=ItemLookup", new Dictionary<string, string>());
        // Swapping the item id after signing changes the text the server signs, so its HMAC no
        // longer matches and it answers 403 with SignatureDoesNotMatch.
        HttpResponseMessage response = await new HttpClient().GetAsync(url.Replace("B000000001", "B000000002"));
        Assert.Equal(HttpStatusCode.Forbidden, response.StatusCode);
        Assert.Contains("SignatureDoesNotMatch", await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// The expected width is that of each quality's cover image, as read from its PNG header by the
    /// stub Texture2D.
    /// </summary>
    [Theory]
    [InlineData(false, 107)]
    [InlineData(true, 333)]
    public void EveryBookGetsACoverOfTheAskedQualityAndTheMissingImageAddsNone(bool large, int width)
    {
        ShelfScene scene = new(false, large);
        RunFrames(20, () => scene.Books.All(book => Cover(book.BookFace) != null));
        // There are four book data entries but only three spine textures, since the missing image
        // adds none.
        Assert.Equal(4, scene.BookData.BookdataList.Count);
        Assert.Equal(3, scene.BookData.BookspineTextures.Count);
        Assert.All(scene.Books, book => Assert.Equal(width, Cover(book.BookSpine).width));
    }

    [Fact]
    public void LocalPatternCoversEveryBookFromTheBookdataFolder()
    {
        ShelfScene scene = new(true, false);
        RunFrames(0.1f);
        // Order makes the check ignore load order. The three books share the two local covers, 64
        // and 80 wide.
        Assert.Equal(new[] { 64, 80 }, scene.BookData.BookspineTextures.Select(t => t.width).Order());
        Assert.All(scene.Books, book => Assert.Contains(Cover(book.BookFace), scene.BookData.BookspineTextures));
    }

    [Fact]
    public void SightPlaysEnterThenAcceptOnceAfterTheDelayExitOnceAndRestartsOnLookingBack()
    {
        ShelfScene scene = new(true, false);
        List<string> log = new();
        // Stripping the stub AudioSource's prefix leaves each entry as a bare clip name.
        Application.logMessageReceived += (condition, stackTrace, type) => log.Add(condition.Replace("PlayOneShot ", ""));
        RunFrames(0.5f);
        Assert.Equal(new[] { "Enter" }, log);
        RunFrames(0.7f);
        Assert.Equal(new[] { "Enter", "Accept" }, log);
        // Turning 90 degrees looks away from Book1 and gives Exit. Looking back restarts Enter
        // and, after the delay again, Accept.
        scene.Head.rotation = Quaternion.Euler(0, 90, 0);
        RunFrames(0.1f);
        scene.Head.rotation = Quaternion.identity;
        RunFrames(1.2f);
        Assert.Equal(new[] { "Enter", "Accept", "Exit", "Enter", "Accept" }, log);
    }

    [Fact]
    public void ConsoleShowsLoggedMessagesTogglesWithZAndClearsWithL()
    {
        ShelfScene scene = new(true, false);
        // One frame first lets the managers' Awake and Start run before anything is logged.
        Engine.RunFrame();
        Debug.LogError("no covers");
        Assert.EndsWith("\nno covers\n", scene.ConsoleLog.text);
        // Each key lasts one frame: the first Z hides the console, the second shows it again, and
        // L clears the text while it stays shown.
        foreach ((KeyCode key, bool shown) in new[] { (KeyCode.Z, false), (KeyCode.Z, true), (KeyCode.L, true) })
        {
            Input.keysDown.Add(key);
            Engine.RunFrame();
            Assert.Equal(shown, scene.ConsoleLog.gameObject.activeSelf);
        }
        Assert.Equal(string.Empty, scene.ConsoleLog.text);
    }

    [Fact]
    public void HandEasesThirtyPercentTowardsTheMouseClampedToMovableScope()
    {
        ShelfScene scene = new(true, false);
        Input.axes["Mouse X"] = 1;
        Input.axes["Mouse Y"] = -0.2f;
        Engine.RunFrame();
        // 0.06 and -0.03 are thirty percent of 0.2 and -0.1, the targets the hand eases toward in
        // this frame.
        Assert.Equal(0.06f, scene.Hand.localPosition.x, 4);
        Assert.Equal(-0.03f, scene.Hand.localPosition.y, 4);
    }

    [Fact]
    public void FollowersCloseAFifthOfTheGapToTargetOrTheMidpointTurningWithTarget()
    {
        ShelfScene scene = new(true, false);
        scene.Hand.localRotation = Quaternion.Euler(0, 90, 0);
        Engine.RunFrame();
        // The hand is at (0, -0.2, 0.4) and HandModel starts at the origin, so a fifth of the gap
        // gives (0, -0.04, 0.08). Follower aims at the midpoint (0, -0.1, 0.2) of head and hand
        // and gets (0, -0.02, 0.04).
        Assert.Equal("(0.00, -0.04, 0.08)", scene.HandModel.position.ToString());
        // A fifth of the hand's 90 degree turn leaves forward x near sin 18 degrees, about 0.3.
        Assert.InRange(scene.HandModel.forward.x, 0.28f, 0.31f);
        Assert.Equal("(0.00, -0.02, 0.04)", scene.Follower.position.ToString());
        Assert.Equal(1f, scene.Follower.forward.z, 4);
    }

    [Fact]
    public void APbObjectTwoLevelsBelowTheShelfIsRebuiltOnTheFirstFrame()
    {
        ShelfScene scene = new(true, false);
        // The spine sits under a book under the shelf, two levels below the object that has
        // RebuildMeshOnWake.
        pb_Object spine = scene.Books[1].BookSpine.AddComponent<pb_Object>();
        spine.faces = new[] { new[] { 4, 5, 6 } };
        Engine.RunFrame();
        Assert.Equal(new[] { 4, 5, 6 }, spine.meshIndices);
    }
}
