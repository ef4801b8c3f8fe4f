/*
 * Base for flame-type heroes: after the shared setup it tags the hero as flame and sets its four
 * elemental resistances, before subclasses pick their hero data.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public abstract class FlameTypeHero : BaseHero
    {
        protected FlameTypeHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _type = TypeName.Flame;

            _flameResistance = 5;
            _frostResistance = 8;
            _natureResistance = 3;
            _psychicResistance = 3;
        }

    }
}
