/*
 * Gives every Flame hero its element and four fixed resistance values, applied after the base hero
 * setup runs.
 */
using UnityEngine;


namespace SinglePlayerMode {
    public abstract class FlameTypeHero : BaseHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _type = TypeName.Flame;
            _flameResistance = 5;
            _frostResistance = 8;
            _natureResistance = 3;
            _psychicResistance = 3;
        }
    }
}
