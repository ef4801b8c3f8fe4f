/*
 * Gives every Nature hero its element and four fixed resistance values, applied after the base
 * hero setup runs.
 */
using UnityEngine;


namespace SinglePlayerMode {
    public abstract class NatureTypeHero : BaseHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _type = TypeName.Nature;
            _flameResistance = 8;
            _frostResistance = 3;
            _natureResistance = 5;
            _psychicResistance = 5;
        }
    }
}
