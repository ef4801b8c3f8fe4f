/*
 * Gives every Frost hero its element and four fixed resistance values, applied after the base hero
 * setup runs.
 */
using UnityEngine;


namespace SinglePlayerMode {
    public abstract class FrostTypeHero : BaseHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _type = TypeName.Frost;
            _flameResistance = 3;
            _frostResistance = 5;
            _natureResistance = 8;
            _psychicResistance = 8;
        }
    }
}
