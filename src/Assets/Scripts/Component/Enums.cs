/// <summary>
/// Declares the enumerations shared across the game: display settings such as aspect ratio,
/// anti-aliasing, frame rate and vsync; combat, dice, card, equipment and game-over states; and
/// target platforms. Most use default numbering from zero, so reordering members changes the
/// integers behind them. The few with explicit values tie each member to a meaningful number.
/// </summary>
public enum AspectRatio
{
	/// <summary>
	/// Each value joins the ratio's two numbers, so 16:9 is 169 and 16:10 is 1610, while
	/// AspectOthers is 0.
	/// </summary>
	Aspect4by3 = 43,
	Aspect5by4 = 54,
	Aspect5by3 = 53,
	Aspect16by9 = 169,
	Aspect16by10 = 1610,
	Aspect3by2 = 32,
	Aspect25by15 = 2515,
	AspectCustom1024x600 = 1024600,
	AspectCustom800x480 = 800480,
	AspectOthers = 0,
}

public enum EAchievementEvent
{
	EnemyHit,
	PlayerHit,
	PlayerDeath,
}

public enum EActionState
{
	None,
	Success,
	Fail,
	Draw,
	Result,
}

public enum EAnimationDuration
{
	Short,
	Long,
}

public enum EAnimationType
{
	Neutral,
	Attack,
	Defence,
}

public enum EAntiAliasing
{
	/// <summary>
	/// Each value equals its sample count, so a cast to int gives 0, 2, 4 or 8 directly.
	/// </summary>
	AA_0 = 0,
	AA_2 = 2,
	AA_4 = 4,
	AA_8 = 8,
}

public enum EAttackOutcome
{
	None,
	Success,
	Fail,
}

public enum EAttackType
{
	Any,
	Player,
	Enemy,
	Opposed,
}

public enum EBuffDurationType
{
	Rounds,
	EndCombat,
	NextMelee,
	NextRanged,
}

/// <summary>
/// On is 0 here, the reverse of EState where Off is 0, so converting between them by integer flips
/// the meaning.
/// </summary>
public enum EBufferState
{
	On,
	Off,
}

public enum ECardCategory
{
	all,
	clear,
	level_1,
	level_2,
	trap,
	guardian,
	airdrop,
	temple,
	shade,
	darkness,
}

public enum ECardState
{
	Hidden,
	Showing,
	Flipped,
}

public enum EDamageType
{
	Fire,
}

public enum EDescriptionTarget
{
	None,
	Card,
	Equipment,
	InfoPanel,
}

public enum EDiceType
{
	Player,
	Enemy,
	Other,
}

public enum EDifficultyLevel
{
	Normal,
	Hard,
	Classic,
	Custom,
}

public enum EEnemyPosition
{
	Ranged,
	Melee,
	Destroyed,
	All,
}

public enum EEnemyStat
{
	Power,
	Reflex,
	Armour,
}

public enum EEnemyType
{
	All,
	Venom,
	Ambush,
	Ranged,
	Melee,
	Poison,
	Living,
	Radioactive,
	Animal,
	MoonCultist,
}

public enum EEquipmentCategory
{
	HtH,
	Gun,
	Heavy,
	Clothing,
	Device,
	Blessing,
	Special,
}

public enum EEquipmentState
{
	all,
	passive,
	active,
	received,
}

public enum EEquipmentType
{
	all,
	weapon,
	item,
	upgrade,
	blessing,
}

public enum EEquipmentUseage
{
	all,
	melee,
	ranged,
	trap,
	clear,
	lucky,
	preFlip,
	preCombat,
	postCard,
	damageTaken,
	ambush,
	none,
	attackMelee,
	attackRanged,
}

public enum EGameAction
{
	Hide,
	Fight,
	Continue,
	AirDrop,
	EnterTemple,
	SkipTemple,
	EnterTrap,
	SkipTrap,
	MoveMelee,
	MoveRanged,
	Melee,
	Ranged,
	DesperateShot,
	Escape,
	Armour,
	Item,
	Blessing,
	Wait,
	Reload,
	Disable,
	None,
}

public enum EGameOver
{
	None,
	Wounds,
	Venom,
	Radiation,
	Slime,
	OutOfTime,
	ImplosionVest_Premature,
	ImplosionVest_Draw,
	Darkness_Lose,
	Darkness_Win,
}

public enum EInterfaceType
{
	Lite,
	Full,
}

public enum EOverlayType
{
	None,
	Region,
	Blessing,
	ItemGained,
	ItemBroken,
}

public enum EPlayerSkill
{
	RapidFire,
	Resistance,
	CombatAgility,
	Lore,
	Stealth,
	Navigation,
}

public enum EPlayerStat
{
	HtH,
	Marksmanship,
	Reflex,
	Equipment,
	WoundsMax,
	Endurance,
	Wounds,
	Radiation,
	Venom,
	Arp,
	Desperate,
	Escape,
}

public enum ERollType
{
	normal,
	opposed,
	player,
	enemy,
}

public enum EState
{
	Off,
	On,
}

public enum ETargetFPS
{
	/// <summary>
	/// Each value is the frame rate in frames per second, so a cast gives the number directly.
	/// </summary>
	FPS_30 = 30,
	FPS_60 = 60,
	FPS_120 = 120,
	FPS_144 = 144,
}

public enum ETargetUseage
{
	all,
	first,
	last,
}

public enum ETimeSlice
{
	Unassigned,
	PreFlip,
	PreCombat,
	Combat,
	Trap,
	Temple,
	AirDrop,
	Clear,
	Blessing,
	PostCard,
	Destroy,
	Hide,
}

public enum EUpgradeType
{
	None,
	Cats,
	Reload,
	ApMod,
}

public enum EVSync
{
	/// <summary>
	/// Implicit values 0, 1 and 2 match the suffix numbers.
	/// </summary>
	VSync_0,
	VSync_1,
	VSync_2,
}

public enum EWindowedType
{
	Fullscreen,
	Windowed,
}

public enum HorizontalAlignments
{
	Left,
	Right,
	Center,
}

public enum Platform
{
	/// <summary>
	/// Numbering starts at 1, so the type's default value 0 matches no member.
	/// </summary>
	iPhone = 1,
	WebPlayer = 2,
	iPad = 3,
	iPhoneRetina = 4,
	Standalone = 5,
	Android = 6,
	FlashPlayer = 7,
	NaCl = 8,
	iPadRetina = 9,
	iPhone5 = 10,
	WP8 = 11,
	Windows8 = 12,
	iOS = 13,
	BB10 = 14,
}
