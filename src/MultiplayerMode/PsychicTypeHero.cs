/*
 * Base for psychic-type heroes: after the shared setup it tags the hero as psychic and fixes its
 * four elemental resistance values.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public abstract class PsychicTypeHero : BaseHero
    {
        protected PsychicTypeHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _type = TypeName.Psychic;

            _flameResistance = 3;
            _frostResistance = 8;
            _natureResistance = 5;
            _psychicResistance = 5;
        }

    }
}
