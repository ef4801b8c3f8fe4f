/*
 * Base for flame characters: sets the Flame type and the resistances 5 flame, 9 frost, 2 nature
 * and 2 psychic.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public abstract class FlameTypeCharacter:BaseCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			_type = TypeName.Flame;
			_flameResistance = 5;
			_frostResistance = 9;
			_natureResistance = 2;
			_psychicResistance = 2;
		}
	}
}
