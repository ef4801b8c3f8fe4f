/*
 * Abstract frost-type base that fixes the damage type and the four resistance values after the
 * base setup. Each frost character shown calls it before loading its own data.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public abstract class FrostTypeCharacter : BaseCharacter
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData();
			_type = TypeName.Frost;
			_flameResistance = 2;
			_frostResistance = 5;
			_natureResistance = 9;
			_psychicResistance = 9;
		}
	

		
		private void UNetVersion()
		{
		}
		
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			return base.OnSerialize(writer, forceAll);
		}
		
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}
	}
}
