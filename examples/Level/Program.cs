using System;
using System.Globalization;
using FSM;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// The start: builds the level, then reads one command a line from standard input, drives the
/// stand-in's input with it, steps the frames and prints one status line.
/// Commands: right, left, stop, jump, release, dash, attack, special, wait SECONDS, status.
/// </summary>
public static class Program
{
    public static int Main()
    {
        var level = Level.Build();
        Console.WriteLine("Level ready. Commands: right, left, stop, jump, release, dash, attack, special, wait <seconds>, status");
        Print(level);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            float seconds = Engine.FrameTime;
            switch (words[0])
            {
                case "right": InputDevice.SetActionValue("Player/WASDMovement", Vector2.right); break;
                case "left": InputDevice.SetActionValue("Player/WASDMovement", Vector2.left); break;
                case "stop": InputDevice.SetActionValue("Player/WASDMovement", Vector2.zero); break;
                case "jump": InputDevice.PressAction("Player/Jump"); break;
                case "release": InputDevice.ReleaseAction("Player/Jump"); break;
                case "dash": Tap("Player/Sprint"); break;
                case "attack": Tap("Player/Attack"); break;
                case "special": Tap("Player/Interact"); break;
                case "status": seconds = 0f; break;
                case "wait":
                    if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                    {
                        Console.WriteLine("usage: wait <seconds>");
                        continue;
                    }
                    break;
                default:
                    Console.WriteLine($"unknown command: {line.Trim()}");
                    continue;
            }
            Run(level, seconds);
            Print(level);
        }
        return 0;
    }

    static void Tap(string action)
    {
        InputDevice.PressAction(action);
        InputDevice.ReleaseAction(action);
    }

    /// <summary>
    /// Steps the frames; while the player is in Landing, the landing clip's animation event
    /// (Player.LandingComplete) is called, as Unity's animator would.
    /// </summary>
    public static void Run(Level level, float seconds)
    {
        int frames = Mathf.CeilToInt(seconds / Engine.FrameTime - 0.0001f);
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
            if (level.Player.StateMachine.CurrentStateType == ECharacterState.Landing)
            {
                level.Player.LandingComplete();
            }
        }
    }

    static void Print(Level level)
    {
        var player = level.Player;
        Vector3 position = player.transform.position;
        Vector2 velocity = player.Velocity;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "t={0:0.00} state={1} pos=({2:0.00}, {3:0.00}) vel=({4:0.00}, {5:0.00}) facing={6} charges={7} alive={8} enemy={9} onomatopoeias={10} bubbles={11}",
            Time.time, player.StateMachine.CurrentStateType, position.x, position.y, velocity.x, velocity.y,
            player.FacingDirection, level.BubblePower.CurrentHealth, player.IsAlive,
            level.Enemy.activeSelf ? level.EnemyHealth.CurrentHealth.ToString() : "defeated",
            InFlight<Onomatopoeia>(player.GetComponent<OnomatopoeiaPower>(), "onomatopoeiaPool"),
            InFlight<AlriVia.Scripts.Gameplay.Bubble>(level.BubblePower, "bubblePool")));
    }

    /// <summary>Shots taken from a power's pool and not yet returned to it.</summary>
    static string InFlight<T>(object power, string pool) where T : MonoBehaviour
    {
        var manager = Level.Get<AlriVia.Scripts.Core.ObjectPool.ObjectPoolManager<T>>(power, pool);
        return $"{manager.CountActive} out/{manager.CountInactive} pooled";
    }
}
