using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	/// <summary>
	/// Nature element: strong against flame (9), weak to frost (2), neutral to nature and psychic
	/// (5).
	/// </summary>
	public abstract class NatureTypeCharacter : BaseCharacter
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData();
			_type = TypeName.Nature;
			_flameResistance = 9;
			_frostResistance = 2;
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
