using FSM;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

// One engine per process: tests step the same frame loop, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game.Tests.LastCollectionOrderer", "Game.Tests")]

namespace Game.Tests
{
    /// <summary>
    /// The level of examples/Level, built once: GameManager, PlayerSpawner and ProjectilePool are
    /// singletons that keep their first instance for the life of the process.
    /// </summary>
    public static class Shared
    {
        private static Level _level;

        public static Level Level => _level ??= Level.Build();

        /// <summary>Steps game time as the start does, with the landing clip's event.</summary>
        public static void Wait(float seconds) => Program.Run(Level, seconds);

        /// <summary>
        /// Puts the level's player back to rest at the spawn point: no input held, cooldowns run
        /// out, charges full, Idle.
        /// </summary>
        public static Player.Player FreshPlayer()
        {
            var player = Level.Player;
            InputDevice.SetActionValue("Player/WASDMovement", Vector2.zero);
            InputDevice.ReleaseAction("Player/Jump");
            Wait(1.5f);
            player.transform.position = Level.SpawnPoint.position;
            player.Rigidbody.linearVelocity = Vector2.zero;
            player.Stop();
            player.bubblePower.ModifyHealth(10);
            Wait(0.6f);
            Assert.Equal(ECharacterState.Idle, player.StateMachine.CurrentStateType);
            return player;
        }
    }
}
