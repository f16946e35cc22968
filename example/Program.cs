using System;
using UnityEngine;

namespace Galgame.Example
{
    /// <summary>
    /// The start: builds the scene, then reads commands from standard input until its end or
    /// until the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var player = new ScenePlayer(Console.Out);
            string line;
            while (!FrameLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                player.Execute(line);
            }
        }
    }
}
