using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using SoundBox.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoundBox.Tests
{
    /// <summary>
    /// A fresh start of the player, unpaced, in the menu scene, with what it prints captured.
    /// </summary>
    public abstract class Play : IDisposable
    {
        private readonly TextWriter m_Console = Console.Out;
        private readonly StringWriter m_Output = new StringWriter();
        private readonly Player m_Player;

        protected Play()
        {
            Host.Reset();
            Host.Paced = false;
            Console.SetOut(m_Output);
            m_Player = new Player();
        }

        public void Dispose()
        {
            Console.SetOut(m_Console);
        }

        protected TouchCanvas Canvas
        {
            get { return Find<TouchCanvas>(); }
        }

        protected void Type(params string[] lines)
        {
            foreach (var line in lines)
            {
                m_Player.Read(line);
            }
        }

        /// <summary>
        /// The lines printed since the last call.
        /// </summary>
        protected string[] Printed()
        {
            var lines = m_Output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            m_Output.GetStringBuilder().Clear();
            return lines;
        }

        protected string[] Sounds()
        {
            return Printed().Where(line => line.StartsWith("sound ")).Select(line => line.Substring(6)).ToArray();
        }

        /// <summary>
        /// The game scene loaded straight from the menu, by default with its intro over.
        /// </summary>
        protected void StartGame(bool waitForIntro = true)
        {
            SceneManager.LoadScene("Game");
            Type(waitForIntro ? "wait 1.2" : "wait 0.02");
            Printed();
        }

        /// <summary>
        /// A finger down and up again on a world point; the ball that it made or grabbed.
        /// </summary>
        protected Ball Tap(int finger, float x, float y)
        {
            Type("down " + finger + " " + Pixels(x, y), "wait 0.05", "up " + finger, "wait 0.05");
            return Canvas.Balls.Last();
        }

        /// <summary>
        /// Screen pixels of a world point, for a camera of size 5 at the origin on 1920 x 1080.
        /// </summary>
        protected static string Pixels(float x, float y)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}", (x / (5f * 16f / 9f) + 1f) * 960f, (y / 5f + 1f) * 540f);
        }

        protected static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        protected static T Named<T>(string name) where T : Component
        {
            return Object.FindObjectsOfType<T>().First(component => component.name == name);
        }

        /// <summary>
        /// A field or property, public or not, as src/ keeps it.
        /// </summary>
        protected static T Get<T>(object target, string member)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(member, flags);
                var property = type.GetProperty(member, flags);
                if (field != null || property != null)
                {
                    return (T)(field != null ? field.GetValue(target) : property.GetValue(target));
                }
            }
            throw new MissingMemberException(member);
        }

        protected static void Set(object target, string member, object value)
        {
            target.GetType().GetField(member, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
