/*
 * Base for frost-type heroes: after the shared setup it tags the hero as frost and fixes its four
 * elemental resistance values.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public abstract class FrostTypeHero : BaseHero
    {
        protected FrostTypeHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _type = TypeName.Frost;

            _flameResistance = 3;
            _frostResistance = 5;
            _natureResistance = 8;
            _psychicResistance = 8;
        }

    }
}
