/*
 * Reads standard input until it ends and turns each line into one call on a single Scene. The four
 * directions are swipes of 100 units, wait runs frames, and put places an object. Blank lines are
 * skipped. A bad number, a missing argument or an unknown word prints one error line, and the loop
 * reads on.
 */
using System;
using System.Globalization;

// The start: builds the scene, then plays one command a line from standard input and prints the status after each.
Scene scene = new Scene();
Console.WriteLine(scene.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    try
    {
        switch (words[0])
        {
            case "left": scene.Swipe(-100, 0); break;
            case "right": scene.Swipe(100, 0); break;
            case "up": scene.Swipe(0, 100); break;
            case "down": scene.Swipe(0, -100); break;
            case "wait": scene.Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
            // A lane outside -1 to 1 comes back from Scene.Put as a FormatException, so it ends in
            // the same error line as a bad number.
            case "put": scene.Put(words[1], int.Parse(words[2]), float.Parse(words[3], CultureInfo.InvariantCulture)); break;
            default: Console.WriteLine("error: unknown command " + words[0] + " (left, right, up, down, wait SECONDS, put NAME LANE AHEAD)"); continue;
        }
        Console.WriteLine(scene.Status());
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine("error: " + line + ": " + e.Message);
    }
}
