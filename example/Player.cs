using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace SoundBox.Example
{
    /// <summary>
    /// The host's part: registers the scenes, loads the menu, and turns typed lines into touches,
    /// tilt and frames. Lines before a wait land in the same frame.
    /// </summary>
    public class Player
    {
        protected readonly Dictionary<int, Touch> m_Touches = new Dictionary<int, Touch>();

        public Player()
        {
            Scenes.Register();
            SceneManager.LoadScene("Menu");
        }

        /// <summary>
        /// down ID X Y, move ID X Y, up ID (screen pixels, origin bottom-left), tilt X Y Z,
        /// wait SECONDS, screen.
        /// </summary>
        public void Read(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (words[0])
                {
                    case "down":
                        Press(int.Parse(words[1]), TouchPhase.Began, new Vector2(Number(words[2]), Number(words[3])));
                        break;
                    case "move":
                        Press(int.Parse(words[1]), TouchPhase.Moved, new Vector2(Number(words[2]), Number(words[3])));
                        break;
                    case "up":
                        Press(int.Parse(words[1]), TouchPhase.Ended, m_Touches[int.Parse(words[1])].position);
                        break;
                    case "tilt":
                        Input.acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
                        break;
                    case "wait":
                        Wait(Number(words[1]));
                        break;
                    case "screen":
                        PrintScreen();
                        break;
                    default:
                        throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is KeyNotFoundException)
            {
                Console.WriteLine("cannot read: " + line);
            }
        }

        protected static float Number(string word)
        {
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        protected void Press(int id, TouchPhase phase, Vector2 position)
        {
            Touch touch;
            bool held = m_Touches.TryGetValue(id, out touch);
            // Only a finger that is up can land, and only one that is down can move or lift.
            if (held == (phase == TouchPhase.Began))
            {
                throw new KeyNotFoundException();
            }
            // A finger that lands and moves before the next frame lands where it moved to.
            phase = held && touch.phase == TouchPhase.Began && phase == TouchPhase.Moved ? TouchPhase.Began : phase;
            m_Touches[id] = new Touch { fingerId = id, position = position, phase = phase };
        }

        /// <summary>
        /// Runs the frames that the seconds take, at least one; the first carries the lines typed
        /// since the last wait, and fingers that stay are still.
        /// </summary>
        protected void Wait(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds * Application.targetFrameRate));
            for (int frame = 0; frame < frames; frame++)
            {
                Input.touches = m_Touches.Values.ToArray();
                Host.Step();
                foreach (var touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Ended)
                    {
                        m_Touches.Remove(touch.fingerId);
                    }
                    else
                    {
                        m_Touches[touch.fingerId] = new Touch { fingerId = touch.fingerId, position = touch.position, phase = TouchPhase.Stationary };
                    }
                }
            }
        }

        /// <summary>
        /// Each renderer that a camera sees: its object's name, mesh, material, position and scale.
        /// </summary>
        protected static void PrintScreen()
        {
            foreach (var renderer in Object.FindObjectsOfType<MeshRenderer>().Where(renderer => renderer.isVisible))
            {
                var filter = renderer.GetComponent<MeshFilter>();
                Console.WriteLine("{0} mesh={1} material={2} position={3} scale={4}", renderer.name, filter != null && filter.mesh != null ? filter.mesh.name : "none",
                    renderer.material != null ? renderer.material.name : "none", renderer.transform.position, renderer.transform.lossyScale);
            }
        }
    }
}
