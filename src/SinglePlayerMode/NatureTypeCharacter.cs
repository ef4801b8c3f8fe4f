/*
 * Base for nature characters: sets the Nature type and the resistances 9 flame, 2 frost, 5 nature
 * and 5 psychic.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public abstract class NatureTypeCharacter:BaseCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			_type = TypeName.Nature;
			_flameResistance = 9;
			_frostResistance = 2;
			_natureResistance = 5;
			_psychicResistance = 5;
		}
	}
}
