namespace SinglePlayerMode
{
	/// <summary>
	/// Moving attack FX for skill.
	/// </summary>
	public class MovingAttackFXForSkill : MovingAttackFX {
		#region Override functions
		/// <summary>
		/// Deal the skill damage to one of the target in the target list.
		/// </summary>
		protected override void DealDamage(){
			_myCharacter.DealSkillDamageAndEffectToFirstTarget ();
		}
		#endregion
	}
}
