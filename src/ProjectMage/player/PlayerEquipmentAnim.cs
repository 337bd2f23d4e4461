/*
 * Maps the player's equipped weapons to animation names, and either starts those animations on a
 * Character or tests whether its current animation is one of them. Melee actions read the loot in
 * equip.GetWeaponSlotIdx() and ranged actions read the loot in slot 6. In both cases loot.subType
 * indexes a group of parallel string tables, and a missing loot or an out-of-range subType falls
 * back to entry 0 or gives false. When there is no weapon loot, many melee methods check the
 * character's monster definition and, for type 0, use fixed names that start with u. Set methods
 * call c.anim.SetAnim, while Is methods only compare names, so callers use them to recognise
 * states the Set methods entered.
 */
using Bestiary.monsters;
using ProjectMage.character;
using LootHero.loot;
namespace ProjectMage.player
{
	/// <summary>
	/// Holds no state beyond the two constructor references, and it reads equip at every call, so a
	/// weapon change shows up on the next call without any reset.
	/// </summary>
	public class PlayerEquipmentAnim
	{
		/// <summary>
		/// Used only by SetBlockAtk, through p.equipment, for the runic cost and requirement
		/// checks.
		/// </summary>
		private Player p;
		/// <summary>
		/// Source of the equipped loot; GetLoot and GetWeaponSlotIdx are called on each Set or Is
		/// call rather than cached.
		/// </summary>
		private PlayerEquipment equip;
		/// <summary>
		/// The melee tables from here through buffAnim have 23 entries each and are indexed by the
		/// weapon loot's subType. Several methods bound-check against one table and then index
		/// others with the same value, so every melee table must keep the same length and order.
		/// Some subTypes reuse earlier names: 6, 14 and 22 all give bladeidle, and 0, 17 and 19
		/// give swordidle.
		/// </summary>
		private string[] idleAnim = new []{ "swordidle", "daggeridle", "axeidle", "spearidle", "hammeridle", "glaiveidle", "bladeidle", "staveidle", "zweiidle", "katidle", "rapidle", "whipidle", "boundidle", "scytheidle", "bladeidle", "zweiidle", "scytheidle", "swordidle", "zweiidle", "swordidle", "axeidle", "daggeridle", "bladeidle" };
		private string[] runStartAnim = new []{ "swordrunstart", "daggerrunstart", "axerunstart", "spearrunstart", "hammerrunstart", "glaiverunstart", "bladerunstart", "staverunstart", "zweirunstart", "katrunstart", "raprunstart", "whiprunstart", "boundrunstart", "scytherunstart", "bladerunstart", "zweirunstart", "scytherunstart", "swordrunstart", "zweirunstart", "swordrunstart", "axerunstart", "daggerrunstart", "bladerunstart" };
		private string[] runEndAnim = new []{ "swordrunend", "daggerrunend", "axerunend", "spearrunend", "hammerrunend", "glaiverunend", "bladerunend", "staverunend", "zweirunend", "katrunend", "raprunend", "whiprunend", "boundrunend", "scytherunend", "bladerunend", "zweirunend", "scytherunend", "swordrunend", "zweirunend", "swordrunend", "axerunend", "daggerrunend", "bladerunend" };
		private string[] runAnim = new []{ "swordrun", "daggerrun", "axerun", "spearrun", "hammerrun", "glaiverun", "bladerun", "staverun", "zweirun", "katrun", "raprun", "whiprun", "boundrun", "scytherun", "bladerun", "zweirun", "scytherun", "swordrun", "zweirun", "swordrun", "axerun", "daggerrun", "bladerun" };
		/// <summary>
		/// Index 12 is boundidle here and in every later melee action table, so that subType plays
		/// its idle name for attacks, blocks, magic and buffs, while its run tables keep their own
		/// names.
		/// </summary>
		private string[] attackAnim = new []{ "swordattack", "daggerattack", "axeattack", "spearattack", "hammerattack", "glaiveattack", "bladeattack", "staveattack", "zweiattack", "katattack", "rapattack", "whipattack", "boundidle", "scytheattack", "bladeattack", "zweiattack", "scytheattack", "swordattack", "zweiattack", "swordattack", "axeattack", "daggerattack", "bladeattack" };
		/// <summary>
		/// Unlike attackAnim, most indices from 14 to 22 have their own names here, so subTypes
		/// that share an attack can differ in their strong attack: subType 15 attacks with
		/// zweiattack but its strong attack is greatscissor.
		/// </summary>
		private string[] strongAnim = new []{ "swordstrong", "daggerstrong", "axestrong", "spearstrong", "hammerstrong", "glaivestrong", "bladestrong", "stavestrong", "zweistrong", "katstrong", "rapstrong", "whipstrong", "boundidle", "scythestrong", "chainsword", "greatscissor", "switchblade", "swordstrong", "tzweistrong", "swordmach", "axeblade", "daggercombo", "chainblade" };
		private string[] sprintAtkAnim = new []{ "sswordattack", "sdaggerattack", "saxeattack", "sspearattack", "shammerattack", "sglaiveattack", "sbladeattack", "sstaveattack", "szweiattack", "skatattack", "srapattack", "swhipattack", "boundidle", "sscytheattack", "sbladeattack", "szweiattack", "sscytheattack", "sswordattack", "szweiattack", "sswordattack", "saxeattack", "sdaggerattack", "sbladeattack" };
		private string[] gAttackAnim = new []{ "gswordattack", "gdaggerattack", "gaxeattack", "gspearattack", "ghammerattack", "gglaiveattack", "gbladeattack", "gstaveattack", "gzweiattack", "gkatattack", "grapattack", "gwhipattack", "boundidle", "gscytheattack", "gbladeattack", "gzweiattack", "gscytheattack", "gswordattack", "gzweiattack", "gswordattack", "gaxeattack", "gdaggerattack", "gbladeattack" };
		private string[] rollAttackAnim = new []{ "swordrollatk", "daggerrollattack", "axerollattack", "spearrollattack", "hammerrollattack", "glaiverollattack", "bladerollattack", "staverollattack", "zweirollattack", "katrollattack", "raprollattack", "whiprollattack", "boundidle", "scytherollattack", "bladerollattack", "zweirollattack", "scytherollattack", "swordrollatk", "zweirollattack", "swordrollatk", "axerollattack", "daggerrollattack", "bladerollattack" };
		private string[] fAtkAnim = new []{ "fswordatk", "fdaggerattack", "faxeattack", "fspearattack", "fhammerattack", "fglaiveattack", "fbladeattack", "fstaveattack", "fzweiattack", "fkatattack", "frapattack", "fwhipattack", "boundidle", "fscytheattack", "fbladeattack", "fzweiattack", "fscytheattack", "fswordatk", "fzweiattack", "fswordatk", "faxeattack", "fdaggerattack", "fbladeattack" };
		private string[] fStrongAnim = new []{ "fswordstrong", "fdaggerstrong", "faxestrong", "fspearstrong", "fhammerstrong", "fglaivestrong", "fbladestrong", "fstavestrong", "fzweistrong", "fkatstrong", "frapstrong", "fwhipstrong", "boundidle", "fscythestrong", "fbladestrong", "fzweistrong", "fscythestrong", "fswordstrong", "fzweistrong", "fswordstrong", "faxeblade", "fdaggerstrong", "fbladestrong" };
		/// <summary>
		/// Indices 11 and 20 give the shared name land, the same name SetFStrongLand uses for a
		/// type 0 monster without weapon loot.
		/// </summary>
		private string[] fStrongLandAnim = new []{ "fswordstrongland", "fdaggerstrongland", "faxestrongland", "fspearstrongland", "fhammerstrongland", "fglaivestrongland", "fbladestrongland", "fstavestrongland", "fzweistrongland", "fkatstrongland", "frapstrongland", "land", "boundidle", "fscythestrongland", "fbladestrongland", "fzweistrongland", "fscythestrongland", "fswordstrongland", "fzweistrongland", "fswordstrongland", "land", "fdaggerstrongland", "fbladestrongland" };
		private string[] blockAnim = new []{ "shield", "daggershield", "axeshield", "spearshield", "hammershield", "glaiveshield", "bladeguard", "staveguard", "zweiguard", "katguard", "rapguard", "whipguard", "boundidle", "scytheguard", "bladeguard", "zweiguard", "scytheguard", "shield", "zweiguard", "shield", "axeshield", "daggershield", "bladeguard" };
		private string[] blockInAnim = new []{ "shieldin", "daggershieldin", "axeshieldin", "spearshieldin", "hammershieldin", "glaiveshieldin", "bladeguardin", "staveguardin", "zweiguardin", "katguardin", "rapguardin", "whipguardin", "boundidle", "scytheguardin", "bladeguardin", "zweiguardin", "scytheguardin", "shieldin", "zweiguardin", "shieldin", "axeshieldin", "daggershieldin", "bladeguardin" };
		private string[] gBlockInAnim = new []{ "gshieldin", "gdaggershieldin", "gaxeshieldin", "gspearshieldin", "ghammershieldin", "gglaiveshieldin", "gbladeguardin", "gstaveguardin", "gzweiguardin", "gkatguardin", "grapguardin", "gwhipguardin", "boundidle", "gscytheguardin", "gbladeguardin", "gzweiguardin", "gscytheguardin", "gshieldin", "gzweiguardin", "gshieldin", "gaxeshieldin", "gdaggershieldin", "gbladeguardin" };
		private string[] blockOutAnim = new []{ "shieldout", "daggershieldout", "axeshieldout", "spearshieldout", "hammershieldout", "glaiveshieldout", "bladeguardout", "staveguardout", "zweiguardout", "katguardout", "rapguardout", "whipguardout", "boundidle", "scytheguardout", "bladeguardout", "zweiguardout", "scytheguardout", "shieldout", "zweiguardout", "shieldout", "axeshieldout", "daggershieldout", "bladeguardout" };
		private string[] blockAtkAnim = new []{ "parry", "daggershieldatk", "axeshieldatk", "spearshieldatk", "hammershieldatk", "glaiveshieldatk", "bladeguardatk", "staveguardatk", "zweiguardatk", "katguardatk", "rapguardatk", "whipguardatk", "boundidle", "scytheguardatk", "bladeguardatk", "zweiguardatk", "scytheguardatk", "parry", "zweiguardatk", "parry", "axeshieldatk", "daggershieldatk", "bladeguardatk" };
		private string[] blockAbsAnim = new []{ "shieldblock", "daggershieldabs", "axeshieldabs", "spearshieldabs", "hammershieldabs", "glaiveshieldabs", "bladeguardabs", "staveguardabs", "zweiguardabs", "katguardabs", "rapguardabs", "whipguardabs", "boundidle", "scytheguardabs", "bladeguardabs", "zweiguardabs", "scytheguardabs", "shieldblock", "zweiguardabs", "shieldblock", "axeshieldabs", "daggershieldabs", "bladeguardabs" };
		private string[] blockAdvAnim = new []{ "shieldadv", "daggershieldadv", "axeshieldadv", "spearshieldadv", "hammershieldadv", "glaiveshieldadv", "bladeguardadv", "staveguardadv", "zweiguardadv", "katguardadv", "rapguardadv", "whipguardadv", "boundidle", "scytheguardadv", "bladeguardadv", "zweiguardadv", "scytheguardadv", "shieldadv", "zweiguardadv", "shieldadv", "axeshieldadv", "daggershieldadv", "bladeguardadv" };
		private string[] blockRetAnim = new []{ "shieldret", "daggershieldret", "axeshieldret", "spearshieldret", "hammershieldret", "glaiveshieldret", "bladeguardret", "staveguardret", "zweiguardret", "katguardret", "rapguardret", "whipguardret", "boundidle", "scytheguardret", "bladeguardret", "zweiguardret", "scytheguardret", "shieldret", "zweiguardret", "shieldret", "axeshieldret", "daggershieldret", "bladeguardret" };
		/// <summary>
		/// Read only by SetBlockAtk when a runic action passes its checks; the index is the same
		/// weapon subType.
		/// </summary>
		private string[] magicAnim = new []{ "swordmagic", "daggermagic", "axemagic", "spearmagic", "hammermagic", "glaivemagic", "blademagic", "stavemagic", "zweimagic", "katmagic", "rapmagic", "whipmagic", "boundidle", "scythemagic", "blademagic", "zweimagic", "scythemagic", "swordmagic", "zweimagic", "swordmagic", "axemagic", "daggermagic", "blademagic" };
		private string[] buffAnim = new []{ "swordbuff", "daggerbuff", "axebuff", "spearbuff", "hammerbuff", "glaivebuff", "bladebuff", "stavebuff", "zweibuff", "katbuff", "rapbuff", "whipbuff", "boundidle", "scythebuff", "bladebuff", "zweibuff", "scythebuff", "swordbuff", "zweibuff", "swordbuff", "axebuff", "daggerbuff", "bladebuff" };
		/// <summary>
		/// The ranged tables through fRangedAtkAnim have 9 entries each and are indexed by the
		/// subType of the loot in slot 6, separately from the melee weapon. IsRangedIdle
		/// bound-checks against rangedAnim and then also reads rangedAdvAnim and rangedRetAnim, so
		/// these tables must keep the same length. For example, subType 3 gives bowin, bow, bowout,
		/// bowadv, bowret and bowatk.
		/// </summary>
		private string[] rangedInAnim = new []{ "tdaggerin", "crossbowin", "flintin", "bowin", "arbin", "riflein", "taxein", "channelin", "rthrowin" };
		private string[] rangedAnim = new []{ "tdagger", "crossbow", "flint", "bow", "arb", "rifle", "taxe", "channel", "rthrow" };
		private string[] rangedOutAnim = new []{ "tdaggerout", "crossbowout", "flintout", "bowout", "arbout", "rifleout", "taxeout", "channelout", "rthrowout" };
		private string[] rangedAdvAnim = new []{ "tdaggeradv", "crossbowadv", "flintadv", "bowadv", "arbadv", "rifleadv", "taxeadv", "channeladv", "rthrowadv" };
		private string[] rangedRetAnim = new []{ "tdaggerret", "crossbowret", "flintret", "bowret", "arbret", "rifleret", "taxeret", "channelret", "rthrowret" };
		private string[] rangedAtkAnim = new []{ "tdaggeratk", "crossbowatk", "flintatk", "bowatk", "arbatk", "rifleatk", "taxeatk", "channelatk", "rthrowatk" };
		private string[] fRangedInAnim = new []{ "ftdaggerin", "fcrossbowin", "fflintin", "fbowin", "farbin", "friflein", "ftaxein", "fchannelin", "frthrowin" };
		private string[] fRangedAnim = new []{ "ftdagger", "fcrossbow", "fflint", "fbow", "farb", "frifle", "ftaxe", "fchannel", "frthrow" };
		private string[] fRangedOutAnim = new []{ "ftdaggerout", "fcrossbowout", "fflintout", "fbowout", "farbout", "frifleout", "ftaxeout", "fchannelout", "frthrowout" };
		private string[] fRangedAtkAnim = new []{ "ftdaggeratk", "fcrossbowatk", "fflintatk", "fbowatk", "farbatk", "frifleatk", "ftaxeatk", "fchannelatk", "frthrowatk" };
		/// <summary>
		/// Stores both references without checks; a null equip would fail on the first Set or Is
		/// call.
		/// </summary>
		public PlayerEquipmentAnim( Player p, PlayerEquipment equip )
		{
			this.p = p;
			this.equip = equip;
		}
		/// <summary>
		/// Weapon loot with subType 0 to 22 plays strongAnim[subType], and weapon loot with any
		/// other subType plays entry 0. Without loot, a type 0 monster definition gives ustrong and
		/// anything else gives entry 0. The monster catalog is read only when there is no loot, so
		/// c.monsterIdx must then be a valid index. Most melee Set methods below follow this same
		/// three-way rule.
		/// </summary>
		public void SetStrong( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < strongAnim.Length )
				{
					c.anim.SetAnim( strongAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( strongAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "ustrong" );
			}
			else
			{
				c.anim.SetAnim( strongAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Uses the same table as SetStrong but has no monster-type branch, so a character without
		/// weapon loot always gets strongAnim[0] and never ustrong.
		/// </summary>
		public void SetGStrong( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < strongAnim.Length )
				{
					c.anim.SetAnim( strongAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( strongAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( strongAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Has no monster-type branch; without weapon loot, or with an out-of-range subType, the
		/// character gets idleAnim[0], swordidle.
		/// </summary>
		public void SetIdle( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < idleAnim.Length )
				{
					c.anim.SetAnim( idleAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( idleAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( idleAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Returns true when the current name matches the weapon's idle name, and otherwise
		/// compares with idleAnim[0]. So with subType 2 equipped, both axeidle and swordidle count
		/// as idle.
		/// </summary>
		public bool IsIdle( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < idleAnim.Length && c.anim.animName == idleAnim[ loot.subType ] )
				{
					return true;
				}
			}
			return c.anim.animName == idleAnim[ 0 ];
		}
		/// <summary>
		/// The h-prefixed run names set by the overburdened branches of SetRunStart, SetRunEnd and
		/// SetRun are accepted before any loot is read. The bound is checked against
		/// idleAnim.Length, but the same index also reads the three run tables. As in IsIdle,
		/// idleAnim[0] is accepted as the last fallback, but the entry-0 run names are not.
		/// </summary>
		public bool IsIdleOrRunning( Character c )
		{
			if( c.anim.animName == "hrunstart" ||
					c.anim.animName == "hrunend" ||
					c.anim.animName == "hrun" )
			{
				return true;
			}
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < idleAnim.Length )
				{
					if( c.anim.animName == idleAnim[ loot.subType ] ||
							c.anim.animName == runAnim[ loot.subType ] ||
							c.anim.animName == runStartAnim[ loot.subType ] ||
							c.anim.animName == runEndAnim[ loot.subType ] ) return true;
				}
			}
			return c.anim.animName == idleAnim[ 0 ];
		}
		/// <summary>
		/// Takes a name rather than a character and gives false when there is no loot or the
		/// subType is out of range; it has no entry-0 or monster fallback.
		/// </summary>
		public bool IsFStrong( string anim )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			return loot != null && loot.subType > -1 && loot.subType < fStrongAnim.Length && fStrongAnim[ loot.subType ] == anim;
		}
		/// <summary>
		/// Treats the held ranged pose and its advance and retreat variants as one idle state for
		/// the slot 6 loot, and gives false instead of a fallback when that slot is empty.
		/// </summary>
		public bool IsRangedIdle( string anim )
		{
			LootDef loot = equip.GetLoot( 6 );
			return loot != null && loot.subType > -1 && loot.subType < rangedAnim.Length && ( rangedAnim[ loot.subType ] == anim || rangedAdvAnim[ loot.subType ] == anim || rangedRetAnim[ loot.subType ] == anim );
		}
		/// <summary>
		/// Name test against the slot 6 loot's entry pose only; false for an empty slot or an
		/// out-of-range subType.
		/// </summary>
		public bool IsRangedIn( string anim )
		{
			LootDef loot = equip.GetLoot( 6 );
			return loot != null && loot.subType > -1 && loot.subType < rangedInAnim.Length && rangedInAnim[ loot.subType ] == anim;
		}
		/// <summary>
		/// Same test as IsRangedIn, but against the f-prefixed entry table.
		/// </summary>
		public bool IsFRangedIn( string anim )
		{
			LootDef loot = equip.GetLoot( 6 );
			return loot != null && loot.subType > -1 && loot.subType < fRangedInAnim.Length && fRangedInAnim[ loot.subType ] == anim;
		}

		/// <summary>
		/// Accepts the held guard name and its advance and retreat variants. Weapon loot with an
		/// out-of-range subType, or no loot with a monster type other than 0, gives false, whereas
		/// IsBlock falls back to entry 0.
		/// </summary>
		public bool IsBlockIdle( Character c, string anim )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAnim.Length )
				{
					return blockAnim[ loot.subType ] == anim ||
						blockAdvAnim[ loot.subType ] == anim ||
						blockRetAnim[ loot.subType ] == anim;
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				return anim == "uguard" || anim == "uguardadv" || anim == "uguardret";
			}
			return false;
		}
		/// <summary>
		/// Adds the guard-entry names from blockInAnim and gBlockInAnim to the IsBlockIdle test.
		/// The bound is checked against blockAnim only, so all five guard tables read here must
		/// keep the same length. The type 0 branch adds uguardin to the three u names.
		/// </summary>
		public bool IsBlockIdleOrIn( Character c, string anim )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAnim.Length )
				{
					return blockAnim[ loot.subType ] == anim ||
						blockAdvAnim[ loot.subType ] == anim ||
						blockRetAnim[ loot.subType ] == anim ||
						blockInAnim[ loot.subType ] == anim ||
						gBlockInAnim[ loot.subType ] == anim;
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				return anim == "uguard" || anim == "uguardadv" || anim == "uguardret" || anim == "uguardin";
			}
			return false;
		}
		/// <summary>
		/// A pure name test: the h-prefixed names pass first, then the weapon's three run-phase
		/// names. Entry-0 names pass only when the weapon's own subType maps to them, as 0, 17 and
		/// 19 do.
		/// </summary>
		public bool IsRunStartOrRunningOrEnd( string anim )
		{
			if( anim == "hrunstart" ||
					anim == "hrunend" ||
					anim == "hrun" )
			{
				return true;
			}
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			return loot != null && loot.subType > -1 && loot.subType < runStartAnim.Length &&
					( runStartAnim[ loot.subType ] == anim ||
						runEndAnim[ loot.subType ] == anim ||
						runAnim[ loot.subType ] == anim );
		}
		/// <summary>
		/// Same as IsRunStartOrRunningOrEnd, plus the weapon's idle name. The bound is checked
		/// against runStartAnim while idleAnim is also indexed.
		/// </summary>
		public bool IsRunStartOrRunningOrEndOrIdle( string anim )
		{
			if( anim == "hrunstart" ||
					anim == "hrunend" ||
					anim == "hrun" )
			{
				return true;
			}
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			return loot != null && loot.subType > -1 && loot.subType < runStartAnim.Length &&
					( runStartAnim[ loot.subType ] == anim ||
						runEndAnim[ loot.subType ] == anim ||
						runAnim[ loot.subType ] == anim ||
						idleAnim[ loot.subType ] == anim );
		}
		/// <summary>
		/// An overburdened state from equip overrides the weapon and gives hrunstart. Otherwise the
		/// usual subType lookup with entry-0 fallback applies, and there is no monster-type branch
		/// for run animations.
		/// </summary>
		public void SetRunStart( Character character )
		{
			if( equip.GetOverburdened() )
			{
				character.anim.SetAnim( "hrunstart" );
			}
			else
			{
				LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
				if( loot != null )
				{
					if( loot.subType > -1 && loot.subType < runStartAnim.Length )
					{
						character.anim.SetAnim( runStartAnim[ loot.subType ] );
					}
					else
					{
						character.anim.SetAnim( runStartAnim[ 0 ] );
					}
				}
				else
				{
					character.anim.SetAnim( runStartAnim[ 0 ] );
				}
			}
		}
		/// <summary>
		/// Checks hrunstart, then the weapon's own name, then runStartAnim[0], so a name that fails
		/// the weapon test still falls through to the entry-0 comparison.
		/// </summary>
		public bool IsRunStart( Character character )
		{
			if( character.anim.animName == "hrunstart" ) return true;
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < runStartAnim.Length )
				{
					if( character.anim.animName == runStartAnim[ loot.subType ] ) return true;
				}
			}
			return character.anim.animName == runStartAnim[ 0 ];
		}
		/// <summary>
		/// Mirrors SetRunStart, with hrunend for the overburdened case and runEndAnim otherwise.
		/// </summary>
		public void SetRunEnd( Character character )
		{
			if( equip.GetOverburdened() )
			{
				character.anim.SetAnim( "hrunend" );
			}
			else
			{
				LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
				if( loot != null )
				{
					if( loot.subType > -1 && loot.subType < runEndAnim.Length )
					{
						character.anim.SetAnim( runEndAnim[ loot.subType ] );
					}
					else
					{
						character.anim.SetAnim( runEndAnim[ 0 ] );
					}
				}
				else
				{
					character.anim.SetAnim( runEndAnim[ 0 ] );
				}
			}
		}
		/// <summary>
		/// Unlike IsRunStart, an in-range subType returns the weapon comparison directly.
		/// runEndAnim[0] counts only when the loot is missing, its subType is out of range, or the
		/// weapon itself maps to swordrunend.
		/// </summary>
		public bool IsRunEnd( Character character )
		{
			if( character.anim.animName == "hrunend" ) return true;
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < runEndAnim.Length )
				{
					return character.anim.animName == runEndAnim[ loot.subType ];
				}
			}
			return character.anim.animName == runEndAnim[ 0 ];
		}
		/// <summary>
		/// Mirrors SetRunStart, with hrun for the overburdened case and runAnim otherwise.
		/// </summary>
		public void SetRun( Character character )
		{
			if( equip.GetOverburdened() )
			{
				character.anim.SetAnim( "hrun" );
			}
			else
			{
				LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
				if( loot != null )
				{
					if( loot.subType > -1 && loot.subType < runAnim.Length )
					{
						character.anim.SetAnim( runAnim[ loot.subType ] );
					}
					else
					{
						character.anim.SetAnim( runAnim[ 0 ] );
					}
				}
				else
				{
					character.anim.SetAnim( runAnim[ 0 ] );
				}
			}
		}
		/// <summary>
		/// Follows the SetStrong rule, with uattack for the type 0 case. Examples: subType 5 gives
		/// glaiveattack, subType 12 gives boundidle and subType 40 gives swordattack.
		/// </summary>
		public void SetAttack( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < attackAnim.Length )
				{
					c.anim.SetAnim( attackAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( attackAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uattack" );
			}
			else
			{
				c.anim.SetAnim( attackAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Uses the s-prefixed table, and suattack for the type 0 case; IsAttacking recognises
		/// both.
		/// </summary>
		public void SetSprintAttack( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < sprintAtkAnim.Length )
				{
					c.anim.SetAnim( sprintAtkAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( sprintAtkAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "suattack" );
			}
			else
			{
				c.anim.SetAnim( sprintAtkAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule with fStrongLandAnim, and uses land for the type 0 case.
		/// </summary>
		public void SetFStrongLand( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fStrongLandAnim.Length )
				{
					c.anim.SetAnim( fStrongLandAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fStrongLandAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "land" );
			}
			else
			{
				c.anim.SetAnim( fStrongLandAnim[ 0 ] );
			}
		}
		/// <summary>
		/// In the type 0 case it plays uattack, the same name as SetAttack, so the two cannot be
		/// told apart by name there.
		/// </summary>
		public void SetGAttack( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < gAttackAnim.Length )
				{
					c.anim.SetAnim( gAttackAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( gAttackAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uattack" );
			}
			else
			{
				c.anim.SetAnim( gAttackAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule with fAtkAnim, and uses fuatk for the type 0 case.
		/// </summary>
		public void SetFAtk( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fAtkAnim.Length )
				{
					c.anim.SetAnim( fAtkAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fAtkAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "fuatk" );
			}
			else
			{
				c.anim.SetAnim( fAtkAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Compares the current name with the weapon's entry in seven attack tables, bounded by
		/// fAtkAnim.Length, and then with six u-prefixed names whether or not loot exists. For
		/// subType 15, names such as zweiattack, szweiattack and greatscissor give true.
		/// </summary>
		public bool IsAttacking( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fAtkAnim.Length )
				{
					if( c.anim.animName == fAtkAnim[ loot.subType ] ||
							c.anim.animName == fStrongAnim[ loot.subType ] ||
							c.anim.animName == attackAnim[ loot.subType ] ||
							c.anim.animName == gAttackAnim[ loot.subType ] ||
							c.anim.animName == sprintAtkAnim[ loot.subType ] ||
							c.anim.animName == strongAnim[ loot.subType ] ||
							c.anim.animName == fStrongLandAnim[ loot.subType ] ) return true;
				}
			}
			if( c.anim.animName == "fuatk" || c.anim.animName == "uattack" || c.anim.animName == "fustrong" || c.anim.animName == "ustrong" || c.anim.animName == "urollatk" || c.anim.animName == "suattack" ) return true;
			return false;
		}
		/// <summary>
		/// Follows the SetStrong rule with fStrongAnim, and uses fustrong for the type 0 case;
		/// IsFStrong tests only the weapon entry.
		/// </summary>
		public void SetFStrong( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fStrongAnim.Length )
				{
					c.anim.SetAnim( fStrongAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fStrongAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "fustrong" );
			}
			else
			{
				c.anim.SetAnim( fStrongAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule, with urollatk for the type 0 case. SubTypes 0, 17 and 19
		/// give swordrollatk, while most others end in rollattack.
		/// </summary>
		public void SetRollAttack( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rollAttackAnim.Length )
				{
					c.anim.SetAnim( rollAttackAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rollAttackAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "urollatk" );
			}
			else
			{
				c.anim.SetAnim( rollAttackAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule with blockAnim, and uses uguard for the type 0 case; IsBlock
		/// and IsBlockIdle recognise the result.
		/// </summary>
		public void SetBlock( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAnim.Length )
				{
					c.anim.SetAnim( blockAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( blockAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uguard" );
			}
			else
			{
				c.anim.SetAnim( blockAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Returns the weapon comparison directly for an in-range subType. Loot with an
		/// out-of-range subType, and loot-less characters whose monster type is not 0, compare with
		/// blockAnim[0], shield.
		/// </summary>
		public bool IsBlock( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAnim.Length )
				{
					return c.anim.animName == blockAnim[ loot.subType ];
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				return c.anim.animName == "uguard";
			}
			return c.anim.animName == blockAnim[ 0 ];
		}
		/// <summary>
		/// Same structure as IsBlock, using blockAbsAnim and uguardabs.
		/// </summary>
		public bool IsBlockAbs( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAbsAnim.Length )
				{
					return c.anim.animName == blockAbsAnim[ loot.subType ];
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				return c.anim.animName == "uguardabs";
			}
			return c.anim.animName == blockAbsAnim[ 0 ];
		}
		/// <summary>
		/// Follows the SetStrong rule with blockInAnim, and uses uguardin for the type 0 case.
		/// </summary>
		public void SetBlockIn( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockInAnim.Length )
				{
					c.anim.SetAnim( blockInAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( blockInAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uguardin" );
			}
			else
			{
				c.anim.SetAnim( blockInAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Like every ranged Set method below, it reads slot 6 and has no monster-type branch; an
		/// empty slot or an out-of-range subType gives entry 0 of the table.
		/// </summary>
		public void SetFRangedIn( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fRangedInAnim.Length )
				{
					c.anim.SetAnim( fRangedInAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fRangedInAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( fRangedInAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Plays the f-prefixed held ranged pose for the slot 6 loot; IsFRanged tests for it.
		/// </summary>
		public void SetFRanged( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fRangedAnim.Length )
				{
					c.anim.SetAnim( fRangedAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fRangedAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( fRangedAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Plays the ranged entry pose for the slot 6 loot; IsRangedIn tests for it.
		/// </summary>
		public void SetRangedIn( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedInAnim.Length )
				{
					c.anim.SetAnim( rangedInAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rangedInAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( rangedInAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Plays the held ranged pose; IsRanged and IsRangedIdle both accept the result.
		/// </summary>
		public void SetRanged( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedAnim.Length )
				{
					c.anim.SetAnim( rangedAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rangedAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( rangedAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Falls back to comparing with rangedAnim[0] when the slot 6 loot is missing or its
		/// subType is out of range; an in-range subType returns only its own comparison.
		/// </summary>
		public bool IsRanged( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedAnim.Length )
				{
					return c.anim.animName == rangedAnim[ loot.subType ];
				}
			}
			return c.anim.animName == rangedAnim[ 0 ];
		}
		/// <summary>
		/// Same structure as IsRanged, using the f-prefixed table.
		/// </summary>
		public bool IsFRanged( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fRangedAnim.Length )
				{
					return c.anim.animName == fRangedAnim[ loot.subType ];
				}
			}
			return c.anim.animName == fRangedAnim[ 0 ];
		}
		/// <summary>
		/// The advance variant counts as ranged idle in IsRangedIdle, but IsRanged does not accept
		/// it.
		/// </summary>
		public void SetRangedAdv( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedAdvAnim.Length )
				{
					c.anim.SetAnim( rangedAdvAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rangedAdvAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( rangedAdvAnim[ 0 ] );
			}
		}
		/// <summary>
		/// The retreat variant also counts as ranged idle in IsRangedIdle.
		/// </summary>
		public void SetRangedRet( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedRetAnim.Length )
				{
					c.anim.SetAnim( rangedRetAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rangedRetAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( rangedRetAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Plays the ranged attack for the slot 6 loot, with entry 0 as fallback.
		/// </summary>
		public void SetRangedAtk( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedAtkAnim.Length )
				{
					c.anim.SetAnim( rangedAtkAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rangedAtkAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( rangedAtkAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Same lookup as SetRangedAtk, using the f-prefixed table.
		/// </summary>
		public void SetFRangedAtk( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fRangedAtkAnim.Length )
				{
					c.anim.SetAnim( fRangedAtkAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fRangedAtkAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( fRangedAtkAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Plays the ranged exit pose for the slot 6 loot; no Is method here tests for it.
		/// </summary>
		public void SetRangedOut( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < rangedOutAnim.Length )
				{
					c.anim.SetAnim( rangedOutAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( rangedOutAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( rangedOutAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Same lookup as SetRangedOut, using the f-prefixed table.
		/// </summary>
		public void SetFRangedOut( Character c )
		{
			LootDef loot = equip.GetLoot( 6 );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < fRangedOutAnim.Length )
				{
					c.anim.SetAnim( fRangedOutAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( fRangedOutAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( fRangedOutAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Plays the g-prefixed guard entry from gBlockInAnim by weapon subType, with entry 0 as
		/// fallback; IsBlockIdleOrIn accepts these names alongside blockInAnim.
		/// </summary>
		public void SetGBlockIn( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < gBlockInAnim.Length )
				{
					c.anim.SetAnim( gBlockInAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( gBlockInAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
			}
			else
			{
				c.anim.SetAnim( gBlockInAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule with blockOutAnim, and uses uguardout for the type 0 case.
		/// </summary>
		public void SetBlockOut( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockOutAnim.Length )
				{
					c.anim.SetAnim( blockOutAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( blockOutAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uguardout" );
			}
			else
			{
				c.anim.SetAnim( blockOutAnim[ 0 ] );
			}
		}
		/// <summary>
		/// For weapon loot with an in-range subType, it acts only when loot.magicIdx is set: it
		/// picks one of three runic actions by the pressed key, checks requirement, cost and
		/// cooldown, and plays magicAnim[subType] only on success. Otherwise the current animation
		/// stays. Loot with an out-of-range subType, and the no-loot case, play blockAtkAnim[0],
		/// parry, with no monster-type branch.
		/// </summary>
		public void SetBlockAtk( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAtkAnim.Length )
				{
					if( loot.magicIdx != null )
					{
						// Both are cleared before the key checks, so when no key matches, or
						// magicIdx has fewer than three entries, both stay -1 for later readers.
						c.chargeIdx = -1;
						c.chargeLootIdx = -1;

						bool canUse = false;

						// The three branches read magicIdx at positions 0, 1 and 2, so the array
						// needs at least three entries before any of them is read.
						if( loot.magicIdx.Length >= 3 )
						{
							bool runic = false;
							bool magic = false;
							float cost = 0;
							// Keys are tested in the order attack, strong, use, so only the first
							// pressed key picks the action. chargeIdx records that position and
							// chargeLootIdx the matching magicIdx entry.
							if( c.keys.keyAttack )
							{
								c.chargeIdx = 0;
								c.chargeLootIdx = loot.magicIdx[ 0 ];
								// GetRunicAttackCost fills runic, magic and cost through ref and
								// returns finalCost. Magic actions pay from c.mp and runic ones
								// from c.rage. Example: with magic true and finalCost 12, mp 10
								// gives canUse false and mp 12 passes, since the test is >=.
								float finalCost = p.equipment.GetRunicAttackCost( loot, c.chargeLootIdx, c.chargeIdx, ref runic, ref magic, ref cost );
								if( p.equipment.GetMagicRequirementFulfilled( loot, 0 ) )
								{
									if( ( magic && c.mp >= finalCost ) || ( runic && c.rage >= finalCost ) )
									{
										canUse = true;
									}
								}
								// A positive cooldown vetoes the action even after the requirement
								// and resource tests passed; chargeIdx and chargeLootIdx keep
								// their values either way.
								if( equip.GetRunicCooldown( loot, c.chargeLootIdx ) > 0 )
								{
									canUse = false;
								}
							}
							else if( c.keys.keyStrong )
							{
								// Same checks as the attack branch, using magicIdx position 1 and
								// requirement index 1.
								c.chargeIdx = 1;
								c.chargeLootIdx = loot.magicIdx[ 1 ];

								float finalCost = p.equipment.GetRunicAttackCost( loot, c.chargeLootIdx, c.chargeIdx, ref runic, ref magic, ref cost );
								if( p.equipment.GetMagicRequirementFulfilled( loot, 1 ) )
								{
									if( ( magic && c.mp >= finalCost ) || ( runic && c.rage >= finalCost ) )
									{
										canUse = true;
									}
								}
								if( equip.GetRunicCooldown( loot, c.chargeLootIdx ) > 0 )
								{
									canUse = false;
								}
							}
							else if( c.keys.keyUse )
							{
								// Same checks again, using magicIdx position 2 and requirement
								// index 2.
								c.chargeIdx = 2;
								c.chargeLootIdx = loot.magicIdx[ 2 ];
								float finalCost = p.equipment.GetRunicAttackCost( loot, c.chargeLootIdx, c.chargeIdx, ref runic, ref magic, ref cost );
								if( p.equipment.GetMagicRequirementFulfilled( loot, 2 ) )
								{
									if( ( magic && c.mp >= finalCost ) || ( runic && c.rage >= finalCost ) )
									{
										canUse = true;
									}
								}
								if( equip.GetRunicCooldown( loot, c.chargeLootIdx ) > 0 )
								{
									canUse = false;
								}
							}
						}

						if( canUse )
						{
							// The subType has already passed the blockAtkAnim bound; this separate
							// check keeps the read inside magicAnim.
							if( loot.subType < magicAnim.Length )
							{
								c.anim.SetAnim( magicAnim[ loot.subType ] );
							}
						}
					}
				}
				else
				{
					c.anim.SetAnim( blockAtkAnim[ 0 ] );
				}
			}
			else
			{
				c.anim.SetAnim( blockAtkAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Acts only for weapon loot with an in-range subType. Otherwise the current animation
		/// stays, with no entry-0 or monster fallback.
		/// </summary>
		public void SetBuffAnim( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < buffAnim.Length )
				{
					c.anim.SetAnim( buffAnim[ loot.subType ] );
				}
			}
		}
		/// <summary>
		/// Only the in-range weapon branch passes true as a second argument to SetAnim; the
		/// fallbacks and uguardabs use the one-argument form.
		/// </summary>
		public void SetBlockAbs( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAbsAnim.Length )
				{
					c.anim.SetAnim( blockAbsAnim[ loot.subType ], true );
				}
				else
				{
					c.anim.SetAnim( blockAbsAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uguardabs" );
			}
			else
			{
				c.anim.SetAnim( blockAbsAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule with blockAdvAnim, and uses uguardadv for the type 0 case;
		/// IsBlockIdle accepts both.
		/// </summary>
		public void SetBlockAdv( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockAdvAnim.Length )
				{
					c.anim.SetAnim( blockAdvAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( blockAdvAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uguardadv" );
			}
			else
			{
				c.anim.SetAnim( blockAdvAnim[ 0 ] );
			}
		}
		/// <summary>
		/// Follows the SetStrong rule with blockRetAnim, and uses uguardret for the type 0 case;
		/// IsBlockIdle accepts both.
		/// </summary>
		public void SetBlockRet( Character c )
		{
			LootDef loot = equip.GetLoot( equip.GetWeaponSlotIdx() );
			if( loot != null )
			{
				if( loot.subType > -1 && loot.subType < blockRetAnim.Length )
				{
					c.anim.SetAnim( blockRetAnim[ loot.subType ] );
				}
				else
				{
					c.anim.SetAnim( blockRetAnim[ 0 ] );
				}
			}
			else if( MonsterCatalog.monsterDef[ c.monsterIdx ].type == 0 )
			{
				c.anim.SetAnim( "uguardret" );
			}
			else
			{
				c.anim.SetAnim( blockRetAnim[ 0 ] );
			}
		}
	}
}
