/*
 * Builds the shelf scene in code. A Managers object carries the book data, sound and debug
 * components and a console Text child. A Shelf holds three books with colliders and spine and face
 * renderers, and a Head holds a nested hand and two followers. The constructor clears the engine
 * first, so a new scene replaces the previous objects and pending coroutines. Components are only
 * attached here; the stub engine runs their Awake and Start on the next frame call.
 */
using UnityEngine;
using UnityEngine.UI;

// What the shelf's scene file would hold: the managers, the shelf with three books in front of the
// head, and the head with the hand and two followers.
public class ShelfScene
{
    public readonly BookDataManager BookData;
    public readonly Text ConsoleLog;
    public readonly Book[] Books = new Book[3];
    public readonly Transform Head, Hand, HandModel, Follower;

    // Clears the engine's scene first.
    public ShelfScene(bool local, bool large)
    {
        Engine.Clear();
        GameObject managers = new GameObject("Managers");
        BookData = managers.AddComponent<BookDataManager>();
        // local picks covers from the Bookdata folder, and large switches the quality to
        // LargeImage; otherwise the manager's own default quality stays.
        BookData.LoadFromLocalBookdata = local;
        if (large) BookData.BookImageQuality = BookDataManager.ImageQuality.LargeImage;
        SoundManager sound = managers.AddComponent<SoundManager>();
        sound.DefaultAudioSource = managers.AddComponent<AudioSource>();
        sound.AcceptSound = new AudioClip { name = "Accept" };
        sound.CancelSound = new AudioClip { name = "Cancel" };
        sound.EnterSound = new AudioClip { name = "Enter" };
        sound.ExitSound = new AudioClip { name = "Exit" };
        ConsoleLog = Child("Console", managers, new Vector3()).AddComponent<Text>();
        managers.AddComponent<DebugManager>().ConsoleLog = ConsoleLog;

        GameObject shelf = new GameObject("Shelf");
        shelf.AddComponent<RebuildMeshOnWake>();
        // Two triangles sharing vertices 2 and 0 make one quad face, which the stub flattens to
        // the index list 0,1,2,2,3,0.
        shelf.AddComponent<pb_Object>().faces = new[] { new[] { 0, 1, 2 }, new[] { 2, 3, 0 } };
        BookData.InteractiveBooksRoot = shelf;
        for (int i = 0; i < Books.Length; i++)
        {
            // For i = 0, 1, 2 the books sit 1 unit ahead of the shelf at x = -0.3, 0 and 0.3, so
            // Book1 is straight ahead of the unturned head.
            GameObject book = Child("Book" + i, shelf, new Vector3(0.3f * (i - 1), 0, 1));
            // Each box is 0.2 wide, so neighbours 0.3 apart leave 0.1 gaps between colliders.
            book.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.05f);
            Books[i] = book.AddComponent<Book>();
            (Books[i].BookSpine = Child("BookSpine", book, new Vector3(-0.1f, 0, 0))).AddComponent<Renderer>();
            (Books[i].BookFace = Child("BookFace", book, new Vector3(0, 0, -0.025f))).AddComponent<Renderer>();
        }

        Head = new GameObject("Head").transform;
        Head.gameObject.AddComponent<SightInput>().AcceptDelay = 1000;
        // The hand hangs under an anchor 0.2 below and 0.4 ahead of the head, so it moves and
        // turns with the head while its own local position starts at zero.
        Hand = Child("Hand", Child("HandAnchor", Head.gameObject, new Vector3(0, -0.2f, 0.4f)), new Vector3()).transform;
        Hand.gameObject.AddComponent<HandController>();
        // HandModel follows the hand alone, while Follower gets both the head and the hand as
        // targets.
        HandModel = Follow("HandModel", Hand, null);
        Follower = Follow("Follower", Head, Hand);
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    static Transform Follow(string name, Transform target, Transform secondTarget)
    {
        SyncTransform sync = new GameObject(name).AddComponent<SyncTransform>();
        sync.Target = target.gameObject;
        // With no second target, the ?. operator leaves SecondTarget null instead of throwing.
        sync.SecondTarget = secondTarget?.gameObject;
        sync.IsSyncPosition = sync.IsSyncRotation = true;
        return sync.transform;
    }
}
