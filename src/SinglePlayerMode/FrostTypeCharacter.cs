/*
 * Base for frost characters: sets the Frost type and the resistances 2 flame, 5 frost, 9 nature
 * and 9 psychic.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public abstract class FrostTypeCharacter:BaseCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			_type = TypeName.Frost;
			_flameResistance = 2;
			_frostResistance = 5;
			_natureResistance = 9;
			_psychicResistance = 9;
		}
	}
}
