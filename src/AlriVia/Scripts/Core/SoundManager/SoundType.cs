/*
 * Sound categories with explicit indices, where None is -1 and so sits outside the run of the
 * others, 0 to 7.
 */
namespace AlriVia.Scripts.Core.SoundManager
{
    public enum SoundType
    {
        None = -1,
        BackgroundMusic = 0,
        CensoBot = 1,
        CensoJuggernaut = 2,
        CensoDrone = 3,
        CensoRunner = 4,
        Footsteps = 5,
        Attacks = 6,
        Bubbles = 7,
        
    }
}
