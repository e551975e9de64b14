using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The start: does the engine's part. It builds the prefabs, registers the scenes, loads the
    /// menu, then reads commands from standard input, one a line, and runs them.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Setup();
            SceneManager.LoadScene(0);
            Host.Run(0.1f);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
                Commands.Execute(line);
            }
        }
    }
}
