/*
 * Winds up a dash. OnStart caches velocity and gravity scale, sets gravity to zero and turns off
 * player movement through the GameManager singleton. Each frame velocity is zeroed until
 * _dashDelay seconds pass, and then the state switches to Dashing. OnEnd turns movement back on
 * and restores the cached velocity and gravity scale.
 */
using AlriVia.Scripts.Core;
using FSM;
using UnityEngine;

namespace Player
{
internal class LoadDashCharacterState : State
{
    Player _Owner;
    float _dashDelay;
    Vector2 _velocityCache;
    float _currentTime;

    float _gravityScale;

    GameManager _gameManager;
    public LoadDashCharacterState(Player owner, float dashDelay)
    {
        _Owner = owner;
        _dashDelay = dashDelay;
        _gameManager = Singleton<GameManager>.Instance;
    }

    public override void OnEnd()
    {
        _gameManager.EnablePlayerMovement(true);
        // Puts back the velocity the player had before the wind-up.
        _Owner.Rigidbody.linearVelocity = _velocityCache;
        _Owner.Rigidbody.gravityScale = _gravityScale;
    }

    public override void OnFixedUpdate()
    {
        _Owner.Stop();
    }

    public override void OnStart()
    {
        _Owner.SetTrigger("IsLoadingDash");
        _velocityCache = _Owner.Rigidbody.linearVelocity;
        _currentTime = 0;
        _gravityScale = _Owner.Rigidbody.gravityScale;
        _Owner.Rigidbody.gravityScale = 0;
        _gameManager.EnablePlayerMovement(false);
    }

    public override void OnUpdate()
    {
        _currentTime += Time.deltaTime;

        if(_currentTime >= _dashDelay)
        {
            _Owner.StateMachine.SetState(ECharacterState.Dashing);
            return;
        }

        _Owner.Rigidbody.linearVelocity = Vector2.zero;
    }
}
}
