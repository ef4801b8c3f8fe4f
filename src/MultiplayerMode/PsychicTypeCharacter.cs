using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	/// <summary>
	/// Abstract psychic-type base that sets the damage type and four resistance values after the
	/// base setup. Concrete subclasses would call it before loading their own data.
	/// </summary>
	public abstract class PsychicTypeCharacter : BaseCharacter
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData();
			_type = TypeName.Psychic;
			_flameResistance = 2;
			_frostResistance = 9;
			_natureResistance = 5;
			_psychicResistance = 5;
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
