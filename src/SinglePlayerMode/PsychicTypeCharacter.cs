/*
 * Base for psychic characters: sets the Psychic type and the resistances 2 flame, 9 frost, 5
 * nature and 5 psychic.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public abstract class PsychicTypeCharacter:BaseCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			_type = TypeName.Psychic;
			_flameResistance = 2;
			_frostResistance = 9;
			_natureResistance = 5;
			_psychicResistance = 5;
		}
	}
}
