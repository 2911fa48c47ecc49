// The start: builds the shelf scene, runs about 60 frames a second and takes one command a line
// from standard input until its end. Arguments: local (covers from Assets/Bookdata), large.
using UnityEngine;

ShelfScene scene = new(args.Contains("local"), args.Contains("large"));

void RunFramesUntil(Func<bool> done)
{
    // At least one frame runs before done is checked, each followed by a 16 ms sleep.
    do { Engine.RunFrame(); Thread.Sleep(16); } while (!done());
}

while (true)
{
    // The line is read on a pool thread so frames keep running while input waits, and ReadLine
    // gives null at the end of input, which ends the loop.
    Task<string> read = Task.Run(Console.ReadLine);
    RunFramesUntil(() => read.IsCompleted);
    if (read.Result == null) break;
    string[] words = read.Result.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (words.FirstOrDefault())
        {
            case "wait":
                DateTime end = DateTime.Now.AddSeconds(double.Parse(words[1]));
                RunFramesUntil(() => DateTime.Now >= end);
                break;
            case "look":
                // The yaw comes first: "look 90 10" turns the head 90 degrees about y and 10
                // degrees about x.
                scene.Head.rotation = Quaternion.Euler(float.Parse(words[2]), float.Parse(words[1]), 0);
                break;
            case "mouse":
                // These values are seen by the frames run while the next line is awaited, and the
                // first of those frames clears them.
                Input.axes["Mouse X"] = float.Parse(words[1]);
                Input.axes["Mouse Y"] = float.Parse(words[2]);
                break;
            case "key":
                Input.keysDown.Add(Enum.Parse<KeyCode>(words[1], true));
                break;
            case "show":
                foreach (Book book in scene.Books)
                {
                    Texture cover = book.BookSpine.GetComponent<Renderer>().material.mainTexture;
                    Console.WriteLine(book.gameObject.name + ": " + (cover == null ? "no cover" : "cover " + cover.width + "x" + cover.height));
                }
                Console.WriteLine("Hand " + scene.Hand.position + ", HandModel " + scene.HandModel.position + ", Follower " + scene.Follower.position);
                Console.WriteLine("Console " + (scene.ConsoleLog.gameObject.activeSelf ? "shown" : "hidden") + ":\n" + scene.ConsoleLog.text);
                break;
            default:
                throw new FormatException();
        }
    }
    catch (SystemException)
    {
        // A missing word (IndexOutOfRangeException), a bad number (FormatException), an unknown
        // key name (ArgumentException) and an empty or unknown command all derive from
        // SystemException, so each ends here.
        Console.WriteLine("Unknown command: " + read.Result);
    }
}
