/*
 * Base for nature-type heroes: after the shared setup it tags the hero as nature and sets its four
 * resistances, before subclasses pick their data.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public abstract class NatureTypeHero : BaseHero
    {
        protected NatureTypeHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _type = TypeName.Nature;

            _flameResistance = 8;
            _frostResistance = 3;
            _natureResistance = 5;
            _psychicResistance = 5;
        }

    }
}
