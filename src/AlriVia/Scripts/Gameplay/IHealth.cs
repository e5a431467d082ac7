/*
 * Contract for an integer health value that is changed by an amount, with a change event.
 */
using System;

namespace AlriVia.Scripts.Gameplay
{
    public interface IHealth
    {
        public int CurrentHealth { get; }
        
        public event Action<int> OnHealthChanged;

        public void ModifyHealth(int amount);
    }
}
