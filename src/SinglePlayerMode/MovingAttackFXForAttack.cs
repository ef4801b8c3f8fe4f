namespace SinglePlayerMode
{
	/// <summary>
	/// Moving attack FX for attack.
	/// </summary>
	public class MovingAttackFXForAttack : MovingAttackFX {
		#region Override functions
		/// <summary>
		/// Deal the damage to one of the target in the target list.
		/// </summary>
		protected override void DealDamage(){
			if (_isAttackingACharacter) {
				_myCharacter.DealDamageToFirstTarget ();
			} else {
				_myCharacter.DealDamageToSecondTarget ();
			}
		}
		#endregion
	}
}
