using System;
using System.Collections.Generic;
using System.Linq;
using SinglePlayerMode;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

// Combat in a single-player battle, played from the start: every hit waits on the clips' events
// (InitAttackFX, InitSkillFX, DealDamageForAnimationEvent, DealDamage, DisableMe).
public class CombatTests : BattleTest
{
    // What the player sees of the units, frame by frame: the health each gains or loses in a
    // frame while alive, the attack and skill clips each starts ("A", "S"), and when each was
    // first seen.
    sealed class Field
    {
        public readonly List<List<KeyValuePair<BaseCharacter, int>>> frames = new List<List<KeyValuePair<BaseCharacter, int>>>();
        public readonly Dictionary<BaseCharacter, string> clips = new Dictionary<BaseCharacter, string>();
        public readonly Dictionary<BaseCharacter, float> born = new Dictionary<BaseCharacter, float>();
        readonly Dictionary<BaseCharacter, int> _health = new Dictionary<BaseCharacter, int>();
        readonly Dictionary<BaseCharacter, string> _state = new Dictionary<BaseCharacter, string>();

        // Plays until the condition holds or the seconds run out; true if it held.
        public bool Play(float seconds, Func<bool> until)
        {
            return Host.RunUntil(() =>
            {
                Look();
                return until();
            }, seconds);
        }

        void Look()
        {
            List<KeyValuePair<BaseCharacter, int>> frame = new List<KeyValuePair<BaseCharacter, int>>();
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("MagicalGirl"))
            {
                BaseCharacter unit = go.GetComponent<BaseCharacter>();
                string state = go.GetComponent<Animator>().currentStateName;
                int before;
                if (!_health.TryGetValue(unit, out before))
                {
                    born[unit] = Time.time;
                    clips[unit] = "";
                }
                else if (before != unit.CurHealth && unit.CurHealth > 0)
                {
                    frame.Add(new KeyValuePair<BaseCharacter, int>(unit, unit.CurHealth - before));
                }
                if (state != _state.GetValueOrDefault(unit) && (state == "AttackClip" || state == "SkillClip"))
                {
                    clips[unit] += state[0];
                }
                _health[unit] = unit.CurHealth;
                _state[unit] = state;
            }
            frames.Add(frame);
        }

        public IEnumerable<int> Changes(Func<BaseCharacter, bool> of)
        {
            return frames.SelectMany(frame => frame).Where(change => of(change.Key)).Select(change => change.Value);
        }
    }

    static bool Of(BaseCharacter unit, PlayerList owner)
    {
        return unit._ownerInt == (int)owner;
    }

    static int CoolDown(int type)
    {
        return UnitsDataManager.singleton.characterDataArray[type].levelOneAttributes.skillCoolDown;
    }

    static float Away(BaseCharacter unit, int tree)
    {
        return ((Vector2)(unit.Position - Tree(tree).transform.position)).magnitude;
    }

    // Sends a tree's units to the neighbour in a direction (0 up, clockwise), from its panel.
    static void Send(int tree, int direction)
    {
        string path = "Map/CrystalTreeGroup" + tree + "/CrystalTree" + tree;
        Tap(path);
        Click(path + "/CrystalTreePanel/ButtonPanel/DirectionButton" + direction);
    }

    // Job 1.
    [Fact]
    public void UnitsHitAtTheirSpeedByTypeResistanceAndArmourAndTheKilledRetreatAndGo()
    {
        EnterSinglePlayerMenu("normal", 0);
        PlayStoryStage(0);
        BuildPortal(0, 0, 3);
        BuildPortal(0, 1, 6);
        Send(0, 1);

        // Neutral tree 2 takes a twentieth of attack damage × buff 10 a hit: Frozen's 40 (an effect
        // placed on it) every 100/100 s, Elf's 45 (a projectile) every 100/90 s.
        List<float> frozen = new List<float>();
        List<float> elf = new List<float>();
        int health = Tree(2).CurHealth;
        Assert.True(Host.RunUntil(() =>
        {
            int drop = health - Tree(2).CurHealth;
            health = Tree(2).CurHealth;
            if (drop == 20 || drop == 42)
            {
                frozen.Add(Time.time);
            }
            if (drop == 22 || drop == 42)
            {
                elf.Add(Time.time);
            }
            return frozen.Count == 5 && elf.Count == 5;
        }, 30f));
        Assert.All(frozen.Skip(1).Zip(frozen, (b, a) => b - a), gap => Assert.InRange(gap, 1f, 1.1f));
        Assert.All(elf.Skip(1).Zip(elf, (b, a) => b - a), gap => Assert.InRange(gap, 1.1f, 1.2f));

        // The AI's flame units (armour 20: × 1/1.2) take frost 40 × 9/10 → 30 from Frozen, nature
        // 45 × 2/10 → 7 from Elf and normal 500/2 → 208 from tree 2, once the units took it, and
        // nothing else (a frame's loss is a sum of those); they deal flame 40 × 2/10 → 6 a hit to
        // Frozen (armour 20), less its regeneration (4 every 2 s) in a frame where both come. A
        // unit killed before its 50 s are up retreats, and is gone 2.5 s later.
        Field field = new Field();
        BaseCharacter killed = null;
        Assert.True(field.Play(120f, () =>
        {
            killed = field.born.Keys.FirstOrDefault(unit => unit != null && Of(unit, PlayerList.AI) && unit.CurHealth == 0 && Time.time - field.born[unit] < 45f);
            return killed != null;
        }));
        Assert.Equal(PlayerList.Player, Tree(2).owner);
        List<int> onAI = field.Changes(unit => Of(unit, PlayerList.AI)).Where(change => change < 0).ToList();
        Assert.Contains(-30, onAI);
        Assert.Contains(-7, onAI);
        Assert.Contains(-208, onAI);
        Assert.All(onAI, change => Assert.Contains(-change, SumsOf(7, 30, 208)));
        List<int> onFrozen = field.Changes(unit => unit is FrozenCharacter).Where(change => change < 0).ToList();
        Assert.NotEmpty(onFrozen);
        Assert.All(onFrozen, change => Assert.True(SumsOf(6).Contains(-change) || SumsOf(6).Contains(4 - change), change.ToString()));
        Assert.Equal(BaseCharacter.CharacterState.Retreat, killed.myState);
        Host.Advance(0.5f);
        Assert.Equal("Retreat", killed.GetComponent<Animator>().currentStateName);
        Host.Advance(2.1f);
        Assert.True(killed == null);
    }

    // The sums of the parts, any number of each, up to 2000.
    static HashSet<int> SumsOf(params int[] parts)
    {
        HashSet<int> sums = new HashSet<int> { 0 };
        for (int total = 1; total <= 2000; total++)
        {
            if (parts.Any(part => sums.Contains(total - part)))
            {
                sums.Add(total);
            }
        }
        return sums;
    }

    // Job 2.
    [Fact]
    public void SkillsComeAtTheirCoolDownAndLandOnTheRightSide()
    {
        EnterSinglePlayerMenu("normal", 1);
        PlayStoryStage(1);
        for (int point = 0; point < 4; point++)
        {
            BuildPortal(0, point, 6);
        }
        Field field = new Field();
        field.Play(160f, () => false);

        // A skill replaces the attack once as many hits on units as its cool down have landed:
        // never sooner, and at once when they all land.
        // (Elf is character 6, the AI's Frozen and Blizzard 3 and 4.)
        foreach (KeyValuePair<Type, int> kind in new Dictionary<Type, int> { { typeof(ElfCharacter), 6 }, { typeof(FrozenCharacter), 3 }, { typeof(BlizzardCharacter), 4 } })
        {
            Assert.All(field.clips.Where(unit => unit.Key.GetType() == kind.Key), unit => Assert.DoesNotContain('S', unit.Value.Substring(0, Math.Min(unit.Value.Length, CoolDown(kind.Value)))));
        }
        Assert.Contains(field.clips, unit => unit.Key is ElfCharacter && unit.Value.StartsWith(new string('A', CoolDown(6)) + "S"));
        // Elf's skill poisons an enemy: a Frozen's regeneration (2 a second, every 2 s) turns into
        // a loss of (2% of its 400 a poisoning, up to three - 2) × 2.
        Assert.Contains(field.Changes(unit => unit is FrozenCharacter), change => new[] { -12, -28, -44 }.Contains(change));
        // Blizzard's skill splashes every enemy within 8 of its target (OverlapCircleNonAlloc): 25
        // × 2/10 × 1/1.1 → 4 to each Elf at once, never a Frozen of its own side (25 × 5/10 × 1/1.2
        // → 10).
        Assert.Contains(field.frames, frame => frame.Count(change => change.Key is ElfCharacter && change.Value == -4) >= 2);
        Assert.DoesNotContain(-10, field.Changes(unit => unit is FrozenCharacter));
    }

    // Job 3.
    [Fact]
    public void ATreeUnderAttackCallsShootsAndHealsAndBelowAQuarterChangesSides()
    {
        EnterSinglePlayerMenu("normal", 0);
        PlayStoryStage(0);
        BuildPortal(0, 0, 6);
        BuildPortal(0, 1, 6);
        Send(0, 1);
        Assert.True(Host.RunUntil(() => Tree(2).owner == PlayerList.Player, 120f));
        Assert.Equal("2", TextOf(HUD + "Player1CrystalTreeCountText"));
        BuildPortal(2, 0, 6);
        string portal = SpawnPoint(2, 0) + "/Portal6(Clone)";
        Assert.NotNull(Host.Find(portal));

        // The AI's flame units come for tree 2: it calls its guards, shoots (normal 500/2 × 1/1.2
        // → 208 to a unit of armour 20), grows back 35 a second and holds until a hit takes it
        // under a quarter of its 10000.
        List<PlayerList> calls = new List<PlayerList>();
        Messenger.AddListener<GameObject, PlayerList>("CrystalTree2 is under attack", (attacker, owner) => calls.Add(owner));
        Field field = new Field();
        int lowest = Tree(2).CurHealth;
        int health = lowest;
        bool grew = false;
        Assert.True(field.Play(150f, () =>
        {
            if (Tree(2).owner != PlayerList.Player)
            {
                return true;
            }
            grew |= calls.Count > 0 && Tree(2).CurHealth == health + 70;
            health = Tree(2).CurHealth;
            lowest = Math.Min(lowest, health);
            return false;
        }));
        Assert.NotEmpty(calls);
        Assert.All(calls, owner => Assert.Equal(PlayerList.Player, owner));
        Assert.Contains(-208, field.Changes(unit => Of(unit, PlayerList.AI)));
        Assert.True(grew);
        Assert.InRange(lowest, 2500, 2800);

        // Taken, it starts at three quarters for the AI: the player's portal there goes, the spawn
        // points serve the AI, and the lists and the HUD count it on the AI's side.
        Assert.Equal(PlayerList.AI, Tree(2).owner);
        Assert.Equal(7500, Tree(2).CurHealth);
        Assert.Empty(Tree(2).myPortals);
        Assert.All(Tree(2).myPortalSpawnPoints, point => Assert.Equal(PlayerList.AI, point.owner));
        Assert.DoesNotContain(Tree(2), Master.baseControllers[0].myCrystalTrees);
        Assert.Contains(Tree(2), Master.baseControllers[1].myCrystalTrees);
        Assert.Equal("1", TextOf(HUD + "Player1CrystalTreeCountText"));
        Assert.Equal(Master.baseControllers[1].myCrystalTrees.Count.ToString(), TextOf(HUD + "Player2CrystalTreeCountText"));
        Host.Advance(2.5f);
        Assert.Null(Host.Find(portal));
        Tap(SpawnPoint(2, 1));
        Assert.False(IsOpen(UI + "PortalPanel"));
    }

    // Job 4.
    [Fact]
    public void HeroesLevelOnTheirTimerReviveAfterTheirTimeAndBlinkHomeFromTheButtons()
    {
        EnterSinglePlayerMenu("normal", 4);
        PlayStoryStage(4);
        BaseHero hero = Master.baseControllers[0].myHero;
        HeroData data = UnitsDataManager.singleton.heroDataArray[1];
        Assert.Equal("1", TextOf(HUD + "HeroToggle/LevelText"));
        // A level every 20 s, then 5 s more for each.
        RunClockTo("04 : 41");
        Assert.Equal("1", TextOf(HUD + "HeroToggle/LevelText"));
        Assert.Equal(19f / 20f, Host.Find<Image>(HUD + "HeroToggle/XpBar").fillAmount);
        RunClockTo("04 : 40");
        Assert.Equal("2", TextOf(HUD + "HeroToggle/LevelText"));
        RunClockTo("04 : 39");
        Assert.Equal(1f / 25f, Host.Find<Image>(HUD + "HeroToggle/XpBar").fillAmount);
        RunClockTo("04 : 16");
        Assert.Equal("2", TextOf(HUD + "HeroToggle/LevelText"));
        RunClockTo("04 : 15");
        Assert.Equal("3", TextOf(HUD + "HeroToggle/LevelText"));

        // The hero goes with tree 0's units to tree 2, and blinks home from the blink panel: the
        // toggle locks for half its revive time (10 + 1 a level: 12 → 6 s).
        Send(0, 1);
        Host.Advance(8f);
        Assert.True(Away(hero, 0) > 20f);
        Click(HUD + "HeroToggle");
        Assert.True(Host.Find("HeroBlinkControlCanvas/HeroBlinkControlPanel/CrystalTreeButton0").activeSelf);
        Assert.False(Host.Find("HeroBlinkControlCanvas/HeroBlinkControlPanel/CrystalTreeButton2").activeSelf);
        Tap("HeroBlinkControlCanvas/HeroBlinkControlPanel/CrystalTreeButton0");
        Assert.False(Host.Find("HeroBlinkControlCanvas/HeroBlinkControlPanel").activeSelf);
        Assert.InRange(Away(hero, 0), 8f, 8.1f);
        Assert.Equal("6", TextOf(HUD + "HeroToggle/CoolDownTimeText"));
        Assert.False(Host.Find<Toggle>(HUD + "HeroToggle").interactable);
        Host.Advance(6f);
        Assert.Equal("", TextOf(HUD + "HeroToggle/CoolDownTimeText"));
        Assert.True(Host.Find<Toggle>(HUD + "HeroToggle").interactable);

        // A press beside the tree buttons chooses no tree.
        Click(HUD + "HeroToggle");
        Tap("HeroBlinkControlCanvas/HeroBlinkControlPanel/Background");
        Assert.Equal(Say("HeroBlinkControl_001"), TextOf(Modal + "QuestionBackground/QuestionText"));
        Click(Modal + "ConfirmButton");
        Click(HUD + "HeroToggle");

        // It falls fighting for tree 2, the toggle counting down its revive time, and stands
        // again by tree 0 at full health.
        Assert.True(Host.RunUntil(() => hero.myState == BaseCharacter.CharacterState.Retreat, 150f));
        int level = int.Parse(TextOf(HUD + "HeroToggle/LevelText"));
        int reviveTime = (int)(data.levelOneAttributes.reviveTime + (level - 1) * data.attributesGrowPerLevel.reviveTime);
        Host.Step();
        Assert.Equal(reviveTime.ToString(), TextOf(HUD + "HeroToggle/CoolDownTimeText"));
        Assert.False(Host.Find<Toggle>(HUD + "HeroToggle").interactable);
        Host.Advance(reviveTime - 0.5f);
        Assert.Equal(BaseCharacter.CharacterState.Retreat, hero.myState);
        Host.Advance(0.6f);
        Assert.NotEqual(BaseCharacter.CharacterState.Retreat, hero.myState);
        Assert.InRange(Away(hero, 0), 8f, 8.1f);
        Assert.Equal(1f, Host.Find<Image>(HUD + "HeroToggle/HealthBar").fillAmount);
        Host.Advance(1f);
        Assert.True(Host.Find<Toggle>(HUD + "HeroToggle").interactable);
    }

    // Job 5: an idle player loses every tree, and with them the battle, before the clock runs out.
    // In stage 2 the AI looks for targets in the 0.6 s before the end, every tree its own (which
    // hung the game until AIController's levelling was bounded).
    [Fact]
    public void ABattleEndsWhenASideHasNoTreeLeftWithTheResultsOfTheClock()
    {
        EnterSinglePlayerMenu("normal", 2, 3);
        PlayStoryStage(2);
        Assert.True(Host.RunUntil(() => IsOpen(UI + "GameOverPanel"), 310f));
        Assert.NotEqual("00 : 00", Clock());
        Assert.Equal(Say("GameOverPanel_002"), TextOf(GameOver + "GameResultText"));
        Assert.Equal("0", TextOf(GameOver + "Player1CrystalTreeCountText"));
        Assert.Equal("6", TextOf(GameOver + "Player2CrystalTreeCountText"));
        Assert.Equal(2, Profile.singlePlayerProgress);
        Click(GameOver + "ConfirmButton");
        Assert.True(Host.RunUntil(() => Scene == "Menu_Single_Player" && IsOpen(Menu + "StoryModePanel"), 5f));

        // A challenge lost so loses a net win and, of the base award of 12, two thirds and a third
        // of the seconds left, in 300ths.
        Click(Menu + "StoryModePanel/ReturnButton");
        StartChallenge();
        Host.Advance(Scenes.CharacterSelectionTimeInSecond);
        Assert.True(Host.RunUntil(() => IsOpen(UI + "GameOverPanel"), 310f));
        string[] clock = Clock().Split(':');
        int secondsLeft = int.Parse(clock[0]) * 60 + int.Parse(clock[1]);
        Assert.InRange(secondsLeft, 1, 299);
        int loss = 12 * (300 * 2 / 3 + secondsLeft / 3) / 300;
        Assert.Equal(Say("GameOverPanel_002"), TextOf(GameOver + "GameResultText"));
        Assert.Equal(Say("GameOverPanelDisplayForChallenge_002") + loss, TextOf(GameOver + "GameResultFactorText"));
        Assert.Equal(Blessed(12 - loss), Profile.moonlightStone);
        Assert.Equal(2, Profile.challengeNetWins);
    }
}
