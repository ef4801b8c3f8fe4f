/*
 * Abstract flame-type base that sets the damage type and four resistance values after the base
 * setup. Each flame character shown calls it before loading its own data.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public abstract class FlameTypeCharacter : BaseCharacter
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData();
			_type = TypeName.Flame;
			_flameResistance = 5;
			_frostResistance = 9;
			_natureResistance = 2;
			_psychicResistance = 2;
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
