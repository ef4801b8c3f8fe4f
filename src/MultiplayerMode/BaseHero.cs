/*
 * Runs a networked hero on top of BaseCharacter, covering coloring on spawn, timed leveling, death
 * and revival, and blinking to a crystal tree. Each action starts on the client that has
 * authority, goes to the server through a Command and returns to every client through a ClientRpc,
 * so all copies change level, position and state together. The level-up timer ticks once a second
 * only on the authority client, and it stops while retreating or at level 10. Health is mostly
 * computed locally on each client, and the authority client resends it to the others at most every
 * five seconds.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
namespace MultiplayerMode{
	/// <summary>
	/// Subclasses fill _heroData in SetUpHeroData, and UpdateHeroAttributes reads it whenever the
	/// level changes.
	/// </summary>
	public abstract class BaseHero:BaseCharacter{
		//Data
		protected HeroData _heroData;
		//属性
		protected int _secondsToLevelUp = 20;//seconds needed to level up
		protected float _reviveTime;//time to revive
		protected int _levelUpTimer;//timer to level up
		/// <summary>
		/// Set between the timer reaching its goal and RpcLevelUp arriving back, so a kill in that
		/// window does not start a retreat.
		/// </summary>
		protected bool _isLevelingUp;
		//components
		protected HeadUpDisplay _myHeadUpDisplay;
		//计时器
		protected const float SYNC_HEALTH_RATE = 5f;
		/// <summary>
		/// Game time before which the authority client will not resend its health.
		/// </summary>
		protected float _nextHealthSync;
		//cache
		protected Vector3 _blinkPosCache;
		protected GameObject _superviserCache;
		//condition
		protected bool _isBlinking;
		//fx
		protected Animator _myReviveFXAnimator;
		/// <summary>
		/// On the authority client a write also sends the value to the others if _nextHealthSync
		/// has passed. For example, a write at realGameTime 12 with _nextHealthSync 10 sends it and
		/// moves the next allowed send to 17, and writes before then stay local.
		/// </summary>
		public override int CurHealth{
			get{
				return base.CurHealth;
			}
			set{
				base.CurHealth = value;
				if(hasAuthority && _nextHealthSync < _gm.realGameTime){
					//适当同步下当前血量，不然会有不同步情况（数量还是太大了。。）
					CmdSyncHealth(value);
					_nextHealthSync = _gm.realGameTime + SYNC_HEALTH_RATE;
				}
			}
		}
		/// <summary>
		/// Every value read here comes from the synced fields set in SetUpSyncVarsForHero, and the
		/// hero registers itself with its owner's controller.
		/// </summary>
		public override void OnStartClient(){
			//找基本数据
			_superviser = ClientScene.FindLocalObject(_superviserNID);
			_mainTarget = _superviser;
			_owner = (PlayerList)_ownerInt;
			_gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
			_myController = _gm.baseControllers[_ownerInt];
			_myController.myHero = this;
			_myRandomInt = _randomInt;
			//初始等级为1
			_myLevel = 1;
			// The level sprite array is indexed directly by level, so it needs an entry for every
			// level from 1 to 10.
			_myLevelTextSpriteRenderer.sprite = levelTextSpriteArray[_myLevel];
			//找components
			_myReviveFXAnimator = _myTransform.Find("SpriteMount/HeroReviveFX").GetComponent<Animator>();
			//find own player
			switch(_owner){
			case PlayerList.Player1:
				// Each owner gets its own tint, and the blink and revive sprites take it with
				// alpha 0 so that their animations can fade it in.
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255,106,138,255);
				_myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255,106,138,0);
				_myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255,106,138,0);
				break;
			case PlayerList.Player2:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(76,188,255,255);
				_myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(76,188,255,0);
				_myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(76,188,255,0);
				break;
			case PlayerList.Player3:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255,167,71,255);
				_myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255,167,71,0);
				_myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255,167,71,0);
				break;
			case PlayerList.Player4:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(56,246,217,255);
				_myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(56,246,217,0);
				_myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(56,246,217,0);
				break;
			}
			//身体的颜色
			_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0,0.5f,0.5f,1);
			//清理代码放这边，放上面的话会出现需要同步却没有同步的数据
			SetUpHeroData();
			Init();
		}
		/// <summary>
		/// Only the owning client drives the HUD and the level timer, with the first tick one
		/// second after authority starts.
		/// </summary>
		public override void OnStartAuthority(){
			_myHeadUpDisplay = _gm.myHeadUpDisplay;
			_myHeadUpDisplay.UpdateLevelText(_myLevel);
			InvokeRepeating("UpdateLevelUpTimer",1f,1f);
		}
		/// <summary>
		/// The level timer is already cancelled at level 10, so it is only cancelled here below
		/// that. The guard keeps a second kill from sending the command again.
		/// </summary>
		public override void GetIntoRetreatState(){
			if(!_isRetreating){
				//清除升级这件事情
				if(_myLevel < 10){
					CancelInvoke("UpdateLevelUpTimer");
				}
				_isRetreating = true;
				CmdGetIntoRetreatState();//得到地方英雄的引用是一个不确定过程，可能在撤退时得到不了
			}
		}
		/// <summary>
		/// Called by Invoke on the authority client after the revive delay.
		/// </summary>
		protected void Revive(){
			//在第一个梦晶之树附近出现
			int randomInt = Random.Range(0,4);
			//无梦晶之树
			if(_myController.myCrystalTrees.Count == 0){
				// With no crystal tree nothing is sent, so the hero stays in retreat.
				return;
			}
			Vector3 randomPos = _myController.myCrystalTrees[0].transform.position;
			switch(randomInt){
			case 0:
				randomPos += new Vector3(7f,4f,0f);
				break;
			case 1:
				randomPos += new Vector3(-7f,4f,0f);
				break;
			case 2:
				randomPos += new Vector3(7f,-4f,0f);
				break;
			case 3:
				randomPos += new Vector3(-7f,-4f,0f);
				break;
			}
			// z copies y, so depth follows the vertical position.
			randomPos = new Vector3(randomPos.x,randomPos.y,randomPos.y);
			//把随机的路径一块发给服务器，然后每一个客户端得到同一个路径的结果
			CmdRevive(randomPos,_myController.myCrystalTrees[0].netId,_myRandomInt);
		}
		/// <summary>
		/// Subclasses override this, and a call to base keeps _isHero set.
		/// </summary>
		protected virtual void SetUpHeroData(){
			_isHero = true;
		}
		//根据等级更改数据
		protected void UpdateHeroAttributes(){
			//等级1的数值 +（等级 - 1）× 每级数值
			_reviveTime = _heroData.levelOneAttributes.reviveTime + (_myLevel - 1) * _heroData.attributesGrowPerLevel.reviveTime;
			_maxHealth = _heroData.levelOneAttributes.maxHealth + (_myLevel - 1) * _heroData.attributesGrowPerLevel.maxHealth;
			_healthRegeneration = _heroData.levelOneAttributes.healthRegeneration + (_myLevel - 1) * _heroData.attributesGrowPerLevel.healthRegeneration;
			_armor = _heroData.levelOneAttributes.armor + (_myLevel - 1) * _heroData.attributesGrowPerLevel.armor;
			_moveSpeed = (int)(_heroData.levelOneAttributes.moveSpeed + (_myLevel - 1) * _heroData.attributesGrowPerLevel.moveSpeed);
			_attackDamage = _heroData.levelOneAttributes.attackDamage + (_myLevel - 1) * _heroData.attributesGrowPerLevel.attackDamage;
			_attackRange = (int)(_heroData.levelOneAttributes.attackRange + (_myLevel - 1) * _heroData.attributesGrowPerLevel.attackRange);
			_attackSpeed = GetAttackSpeedFromData(_heroData.levelOneAttributes.attackSpeed + (_myLevel - 1) * _heroData.attributesGrowPerLevel.attackSpeed);
			_skillCoolDown = (int)(_heroData.levelOneAttributes.skillCoolDown + (_myLevel - 1) * _heroData.attributesGrowPerLevel.skillCoolDown);
		}
		[Command]
		protected void CmdLevelUp(){
			RpcLevelUp();
		}
		[ClientRpc]
		protected void RpcLevelUp(){
			// Runs on every client, so each copy raises its level by exactly one per command.
			_myLevel++;
			_myLevelTextSpriteRenderer.sprite = levelTextSpriteArray[_myLevel];
			UpdateHeroAttributes();
			//根据等级变颜色
			_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0,0.48f + 0.02f * _myLevel,0.49f + 0.01f * _myLevel,1);
			// A level-up also fully heals the hero. The buffed values below are derived again from
			// the new base stats.
			_curHealth = _maxHealth;
			UpdateHealthBar();
			//更新数值
			SetUpDefensePencentage();
			_moveSpeedBuffed = _moveSpeed * _moveSpeedBuff / 10;
			_findMoveDirectionFrequency = 20f/_moveSpeedBuffed;
			_attackSpeedBuffed = _attackSpeed / _attackSpeedBuff;
			_circleCollider.radius = _attackRange + _attackRangeBuff;
			//技能重置冷却时间
			_skillColdDownBuffed = _skillCoolDown + _skillColdDownBuff;
			// The buffed cooldown never goes below 1, whatever the buff.
			if(_skillColdDownBuffed < 1){
				_skillColdDownBuffed = 1;
			}
			//在这个时候开始，技能重新记数
			_attackCounter = 0;
			TriggerHeroReviveFX();
			// HUD and timer changes belong only to the owning client.
			if(hasAuthority){
				_isLevelingUp = false;
				_myHeadUpDisplay.UpdateLevelText(_myLevel);
				_myHeadUpDisplay.PlayHeroLevelUpAudio();
				if(_myLevel < 10){
					// This draws the bar with the old divisor, and only then does the goal grow by
					// five.
					_myHeadUpDisplay.UpdateXpBarIamge((float)_levelUpTimer / _secondsToLevelUp);
					_secondsToLevelUp += 5;
				}else{
					//满级了就清理计时器
					CancelInvoke("UpdateLevelUpTimer");
				}
			}
		}
		/// <summary>
		/// Called every second by InvokeRepeating. At the goal it resets the counter and asks the
		/// server to level up everyone.
		/// </summary>
		protected void UpdateLevelUpTimer(){
			_levelUpTimer++;
			_myHeadUpDisplay.UpdateXpBarIamge((float)_levelUpTimer / _secondsToLevelUp);
			if(_levelUpTimer >= _secondsToLevelUp){
				_isLevelingUp = true;
				_levelUpTimer = 0;
				CmdLevelUp();
			}
		}
		protected override void UpdateHealthBar(){
			base.UpdateHealthBar();
			//因为引导者公用UI，所以找出hud
			if(hasAuthority){
				_myHeadUpDisplay.UpdateHealthBarImage((float)_curHealth / _maxHealth);
			}
		}
		[Command]
		protected void CmdSyncHealth(int newHealth){
			RpcSyncHealth(newHealth);
		}
		[ClientRpc]
		protected void RpcSyncHealth(int newHealth){
			//其他client上面的代码
			//要防止自己自动更改值
			if(!hasAuthority){
				CurHealth = newHealth;
			}
		}
		[Command]
		protected void CmdGetIntoRetreatState(){
			//Rpc里面要显式用this指针，不然报错
			this.RpcGetIntoRetreatState();
		}
		[ClientRpc]
		protected override void RpcGetIntoRetreatState(){
			myState = CharacterState.Retreat;
			//变成撤退状态
			_isRetreating = true;
			CurHealth = 0;
			UpdateHealthBar();
			if(_hasRegisteredMessengers){
				if(isServer){
					// Only the server registered the main-target listener, so only the server
					// removes it.
					Messenger.RemoveListener<GameObject,PlayerList>(_superviser.name + " main target assign",OnMainTargetChange);
				}
				Messenger.RemoveListener<GameObject,PlayerList>(_superviser.name + " is under attack",OnSuperviserBeAttacked);
				_hasRegisteredMessengers = false;
			}
			_animator.speed = 1;
			_animator.SetInteger("State",3);
			_animator.ResetTrigger("ReadyToAttack");
			_animator.ResetTrigger("ReadyToUseSkill");
			_animator.ResetTrigger("Blink");
			//停止自动回血
			CancelInvoke("HealthRegeneration");
			//各自发送消息到服务器上
			if(hasAuthority){
				// Invoke takes the revive time truncated to whole seconds, so 7.8 becomes 7.
				Invoke("Revive",(int)_reviveTime);
				_myHeadUpDisplay.HeroRetreat((int)_reviveTime);
			}
		}
		[Command]
		protected void CmdRevive(Vector3 pos,NetworkInstanceId superviserNID,int randomInt){
			RpcRevive(pos,superviserNID,randomInt);
		}
		[ClientRpc]
		protected void RpcRevive(Vector3 pos,NetworkInstanceId superviserNID,int randomInt){
			_isRetreating = false;
			_myTransform.position = pos;
			_curHealth = _maxHealth;
			UpdateHealthBar();//血量UI的更新一定要先撤退结束之后
			_superviser = ClientScene.FindLocalObject(superviserNID);
			_mainTarget = _superviser;
			_targets = new List<BaseCharacter>();
			_firstTarget = null;
			_secondTarget = null;
			_mainTarget2 = null;
			_myRandomInt = randomInt;//确保传过来的值是上一次自己的随机数
			_animator.speed = 1;
			_animator.SetInteger("State",0);
			_animator.SetTrigger("Revive");
			// Regeneration was cancelled on retreat and starts again here.
			InvokeRepeating("HealthRegeneration",StaticVariables.healthRegenerationRate,StaticVariables.healthRegenerationRate);
			_nextFlip = _gm.realGameTime + FLIP_FREQUENCY;
			myState = CharacterState.Idle;
			GetIntoMoveState();
			// Leveling resumes only on the owner and only below the level cap.
			if(hasAuthority && _myLevel < 10){
				InvokeRepeating("UpdateLevelUpTimer",1,1);
			}
		}
		/// <summary>
		/// OnStartClient reads these three values, so they must be set before clients start this
		/// object.
		/// </summary>
		public void SetUpSyncVarsForHero(NetworkInstanceId superviserNID,int myOwnerInt,int myRandomInt){
			//放这边确保SyncVars在服务器上面
			_superviserNID = superviserNID;
			_ownerInt = myOwnerInt;
			_randomInt = myRandomInt;
		}
		/// <summary>
		/// Damage is ignored during a blink or a retreat. A killing blow starts the retreat only on
		/// the authority client, and only if no level-up is pending.
		/// </summary>
		public override void TakeDamage(GameObject damageSource,TypeName attackType,int damage,bool ignoreDefense = false){
			//无敌就不能受伤
			if(_isBlinking){
				return;
			}
			//撤退就不能受伤
			if(_isRetreating){
				return;
			}
			if(TakeDamageAndIsKilled(damageSource,attackType,damage,ignoreDefense)){
				if(hasAuthority){
					if(!_isLevelingUp){
						CurHealth = 0;
						UpdateHealthBar();
						GetIntoRetreatState();
					}
				}
			}
		}
		/// <summary>
		/// Runs on the owning client. The HUD cooldown shown is half the revive time, truncated.
		/// </summary>
		public void HeroBlinkTo(CrystalTree ctScript){
			//撤退中不能放
			if(_isRetreating){
				return;
			}
			_myHeadUpDisplay.AHeroBlinkButtonIsClicked((int)(_reviveTime/2));
			//随机4个位置
			int randomInt = Random.Range(0,4);
			Vector3 randomPos = ctScript.transform.position;
			switch(randomInt){
			case 0:
				randomPos += new Vector3(7f,4f,0f);
				break;
			case 1:
				randomPos += new Vector3(-7f,4f,0f);
				break;
			case 2:
				randomPos += new Vector3(7f,-4f,0f);
				break;
			case 3:
				randomPos += new Vector3(-7f,-4f,0f);
				break;
			}
			randomPos = new Vector3(randomPos.x,randomPos.y,randomPos.y);
			// Set locally at once, so damage stops before the Rpc comes back.
			_isBlinking = true;
			CmdHeroBlinkTo(randomPos,ctScript.netId,_myRandomInt);
		}
		[Command]
		protected void CmdHeroBlinkTo(Vector3 pos,NetworkInstanceId superviserNID,int randomInt){
			RpcHeroBlinkTo(pos,superviserNID,randomInt);
		}
		[ClientRpc]
		protected void RpcHeroBlinkTo(Vector3 pos,NetworkInstanceId superviserNID,int randomInt){
			_isBlinking = true;
			if(_hasRegisteredMessengers){
				if(isServer){
					Messenger.RemoveListener<GameObject,PlayerList>(_superviser.name + " main target assign",OnMainTargetChange);
				}
				Messenger.RemoveListener<GameObject,PlayerList>(_superviser.name + " is under attack",OnSuperviserBeAttacked);
				_superviser = null;
				_hasRegisteredMessengers = false;
			}
			_targets = new List<BaseCharacter>();
			_firstTarget = null;
			_secondTarget = null;
			_mainTarget2 = null;
			_myRandomInt = randomInt;
			_blinkPosCache = pos;
			_superviserCache = ClientScene.FindLocalObject(superviserNID);
			myState = CharacterState.Blink;
			_animator.speed = 1;
			_animator.SetTrigger("Blink");
			Invoke("HeroBlinkChangePosition",0.4f);
			Invoke("HeroBlinkFinish",0.8f);
		}
		/// <summary>
		/// The triggers are cleared and the state set back to idle before moving, so the animator
		/// does not go back to an attack during the jump.
		/// </summary>
		protected void HeroBlinkChangePosition(){
			//防止动画过渡
			//是因为在动画状态里面
			//会强制变回来
			_animator.ResetTrigger("ReadyToAttack");
			_animator.ResetTrigger("ReadyToUseSkill");
			_animator.SetInteger("State",0);
			_myTransform.position = _blinkPosCache;
		}
		/// <summary>
		/// The hero now follows the new tree. It looks for enemies first, and it walks only if none
		/// is found.
		/// </summary>
		protected void HeroBlinkFinish(){
			_mainTarget = _superviserCache;//赋值靠近引导者
			_isBlinking = false;
			Target();
			if(_firstTarget == null){
				GetIntoMoveState();//没找到敌人，正常处理
			}
		}
		/// <summary>
		/// Called from RpcLevelUp, so it plays on every client at the same time.
		/// </summary>
		protected void TriggerHeroReviveFX(){
			//这边什么都没做也要用网络，不然无法保证是同一帧开始的
			_myReviveFXAnimator.SetTrigger("ReviveFX");
		}
	}
}
