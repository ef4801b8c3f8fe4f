/*
 * Gives every Psychic hero its element and four fixed resistance values, applied after the base
 * hero setup runs.
 */
using UnityEngine;


namespace SinglePlayerMode {
    public abstract class PsychicTypeHero : BaseHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _type = TypeName.Psychic;
            _flameResistance = 3;
            _frostResistance = 8;
            _natureResistance = 5;
            _psychicResistance = 5;
        }
    }
}
