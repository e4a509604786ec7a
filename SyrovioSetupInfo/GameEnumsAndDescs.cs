/*
 * Defines the shared setup vocabulary of the game: enums for screens, tips, game outcome, rating,
 * power-ups, enemy types, game type and difficulty, plus editable descriptor classes for character
 * rendering and a manager for enemy descriptors. The descriptors nest: a render part owns an
 * animation descriptor, a list of tentacle descriptors and a list of particle-system descriptors,
 * and parts refer to each other through ParentBoneIndex. Category and Description attributes group
 * and label the properties for designers such as a property grid. EnemyDescManager keeps one list
 * of enemy descriptors behind a static instance that is null until Create runs, and loads or saves
 * that list as a whole file.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Shared;
using Shared.Graphics;
using Shared.ResourceManagement;
using Shared.GameStateMachine;
using Shared.Utils;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using SyrovioSetupInfo;
using System.ComponentModel;
#endregion

namespace SyrovioSetupInfo
{
	/// <summary>
	/// Values are set explicitly, so each member keeps its number from 0 to 3 even if the members
	/// are reordered.
	/// </summary>
	public enum ScreenAfterGame
	{
		InitialScreen = 0,
		MainMenu = 1,
		LevelSection = 2,
		CompanyLogo = 3	
	};

	public enum TipsShowingOptions
	{
		Never = 0,
		WhileRelevant = 1,
		Always = 2,
	}

	public enum GameFinishReason
	{
		PlayerWins,
		PlayerLoses,
		QuitThroughMenu
	}

	/// <summary>
	/// No explicit values, so A is 0 through D is 3, and inserting a member shifts the numbers of
	/// every member after it.
	/// </summary>
	public enum GameRating
	{	
		A,
		B,
		C,
		D
	}

	public enum PowerUpType
	{
		ScoreMultiplicator,
		SlowDownEnemies,
		Shield,
		Time,
		ExtraLife,
		/// <summary>
		/// Not a real power-up: its value is 5, the count of the members before it, so new types
		/// must be added above it to keep that count right.
		/// </summary>
		NumPowerUpTypes
	};

public enum CharacterPartAnimationType
{
	None = 0,
	ConstantRotation,	// constant rotation/spinning
	SinOscilation
};

/// <summary>
/// TypeConverter lets a designer expand this nested descriptor inside the owning render part's
/// properties.
/// </summary>
[TypeConverter(typeof(CharacterRenderDescConverter))]
[Description("Character Part Animation Descriptor")]
public class CharacterPartAnimationDesc
{
	[Category("General")]
	[Description("The type of animation to use for this part")]
	public CharacterPartAnimationType AnimationType { get; set; }

	#region Constant Rotation
	[Category("Constant Rotation")]
	[Description("The frequency: how many degrees are rotated each second")]
	public float ConstantRotationFrequency { get; set; }
	#endregion
	
	#region Sin Oscilation
	[Category("Sin Oscilation")]
	[Description("The maximum angle to oscilate (in degrees)")]
	public float SinOscilationMaxAngle { get; set; }
	[Category("Sin Oscilation")]
	[Description("The period (in seconds) for a whole oscilation (center-left-right-center)")]
	public float SinOscilationPeriod { get; set; }
	[Category("Sin Oscilation")]
	[Description("The axis around which the oscilation happens")]
	public Vector3 SinOscilationAxis { get; set; }
	#endregion
	
	/// <summary>
	/// Every property gets a value, so a new descriptor is complete; AnimationType starts as None,
	/// and the other values are presets for when a type is chosen.
	/// </summary>
	public CharacterPartAnimationDesc()
	{
		AnimationType = CharacterPartAnimationType.None;
		ConstantRotationFrequency = 90;	// full rotation every 4 seconds
		SinOscilationMaxAngle = 15;
		SinOscilationPeriod = 2.0f; // 2 seconds for a full oscilation
		SinOscilationAxis = new Vector3(1, 0, 0); // x axis direction
	}
}

/// <summary>
/// Describes a chain of NumBones bones hung off a render part at LocalPosition, relative to that
/// part's bone.
/// </summary>
public class CharacterTentacleDesc
{
	[Category("Position")]
	[Description("The local position based on the parent bone")]
	public Vector3 LocalPosition { get; set; }

	[Category("Position")]
	[Description("The initial direction of the tentacle local to the parent bone")]
	public Vector3 InitialDirection { get; set; }

	[Category("Position")]
	[Description("The maximum damping used on the bones of the tentacle")]
	public float MaxTentacleVelDamping { get; set; }

	[Category("Position")]
	[Description("The number of bones used in the tentacle")]
	public int NumBones { get; set; }
	[Category("Position")]
	[Description("The distance between different bones")]
	public float BoneDistance { get; set; }
	[Category("Position")]
	[Description("Whether it uses a constant distance between bones or a distance equals to the width of the bone + the given BoneDistance")]
	public bool UseConstantDistance { get; set; }

	[Category("Render")]
	[Description("Whether to render the tentacle as a spline or each bone as an independent sprite")]
	public bool RenderAsSpline { get; set; }
	[Category("Render")]
	[Description("The width in the first bone of the tentacle")]
	public float InitialWidth { get; set; }
	[Category("Render")]
	[Description("The width in the last bone of the tentacle")]
	public float FinalWidth { get; set; }
	[Category("Render")]
	[Description("The size of the sprite used for the last bone (if rendered)")]
	public Vector2 LastBoneSpriteSize { get; set; }
	[Category("Render")]
	[Description("The texture used in the tentacle")]
	public TextureFilename Texture { get; set; }
	[Category("Render")]
	[Description("If this is set to a valid texture it will render an sprite on the last bone (on top of the normal render)")]
	public TextureFilename LastBoneTexture  { get; set; }

	public CharacterTentacleDesc()
	{
		LocalPosition = new Vector3(0, 0, 0);
		// Points straight down, along negative Y, in the parent bone's local space.
		InitialDirection = new Vector3(0, -1, 0);
		MaxTentacleVelDamping = 0.5f;

		NumBones = 5;
		BoneDistance = 5.0f;
		UseConstantDistance = true;
		
		RenderAsSpline = true;

		// With the default 5 bones, the width tapers from 3 at the first bone to 1 at the last.
		InitialWidth = 3.0f;
		FinalWidth = 1.0f;

		LastBoneSpriteSize = new Vector2(16, 16);

		Texture = "";
		LastBoneTexture = "";
	}
}
		
/// <summary>
/// One piece of a character; a list of these forms a bone hierarchy linked by ParentBoneIndex.
/// </summary>
public class CharacterRenderPartDesc
{
	[Category("Render")]
	[Description("The filename of the texture used in the part. If none specified this part won't be rendered (which may be useful at times if it has some particle systems associated)")]
	public TextureFilename TextureFilename { get; set; }

	[Category("Render")]
	[Description("The size of the billboard used to render this part")]
	public Vector2 Size { get; set; }

	[Category("Render")]
	[Description("The list of particle systems associated with the part (that are happening all the time)")]
	public List<CharacterParticleSystemDesc> ParticleSystems { get; set; }

	[Category("Render")]
	[Description("Whether to use the tint color of the character for this part")]
	public bool UseTintFromParent { get; set; }

	[Category("Render")]
	[Description("Tint color to use when not using the one from the parent")]
	public Color Tint { get; set; }

	[Category("Render")]
	[Description("The animation for this part")]
	public CharacterPartAnimationDesc AnimationDesc { get; set; }

	[Category("Render")]
	[Description("The tentacles starting off this part")]
	public List<CharacterTentacleDesc> Tentacles { get; set; }

	/// <summary>
	/// Refers by index to another part in the same list; -1 marks a root.
	/// </summary>
	[Category("Hierarchy")]
	[Description("The index of the parent bone. If -1 this is the \"root\". There may be more than 1 root")]
	public int ParentBoneIndex { get; set; }
	[Category("Hierarchy")]
	[Description("The offset from the parent object. Normally the Z value will be 0")]
	public Vector3 Offset { get; set; }
	[Category("Hierarchy")]
	[Description("The local rotation (in the XY plane) in degrees")]
	public float LocalRotation { get; set; }
	[Category("Hierarchy")]
	[Description("Whether the position animates with the hierarchy or is fixed related to its parent")]
	public bool FixedPosition { get; set; }

	[Category("Hierarchy Spring")]
	[Description("The maximum distance a bone can be from it's ideal position")]
	public float MaxDistanceOffset { get; set; }
	[Category("Hierarchy Spring")]
	[Description("The maximum angle the bone can differ from its ideal (in degrees)")]
	public float MaxAngleOffset { get; set; }
	[Category("Hierarchy Spring")]
	[Description("The spring K constant to generate the acceleration to get a bone to it's ideal position (since the weight is 1, this is the accel)")]
	public float BoneSpringK { get; set; } 
	[Category("Hierarchy Spring")]
	[Description("Whether to adjust the orientation according to the hierarchy dependencies")]
	public bool AnimateOrientation { get; set; }

	/// <summary>
	/// Both lists are created empty rather than left null, so callers can add to them directly.
	/// </summary>
	public CharacterRenderPartDesc()
	{
		TextureFilename = new TextureFilename();
		Size = new Vector2(10, 10);
		// no particle systems in here for now - they can be added outside the class
		ParticleSystems = new List<CharacterParticleSystemDesc>();
		UseTintFromParent = true;
		Tint = Color.White;
		AnimationDesc = new CharacterPartAnimationDesc();

		Tentacles = new List<CharacterTentacleDesc>();

		ParentBoneIndex = -1;	// first part doesn't have a parent
		Offset = new Vector3(0, 0, 0);
		LocalRotation = 0.0f;
		FixedPosition = true;

		// With FixedPosition true and a zero distance offset, a new part starts rigidly attached
		// to its parent.
		MaxDistanceOffset = 0.0f;
		BoneSpringK = 1.0f;
		MaxAngleOffset = 45.0f;
		AnimateOrientation = true;
	}

}

#region Enemy

public enum EnemyType
{
    PingPong,
    Jellyfish,
    Worm,
    Hunter,
    Kamikaze,
    Mine,
    Bomber,
    Wall,
    Lava,
    SlowDownArea,
    BackgroundMonster,
    BackgroundFishBank,
    PowerUp
}

/// <summary>
/// Owns the list of enemy descriptors that the rest of the game reads through Instance.
/// </summary>
public class EnemyDescManager
{
    /// <summary>
    /// Stays null until Create is called and becomes null again after Destroy.
    /// </summary>
    private static EnemyDescManager instance;	
    public static EnemyDescManager Instance { get { return instance; } }
    
    private List<EnemyDesc> enemies;

    public const string DefaultEnemiesFilename = "Content/EnemiesDesc.xml";

    public int NumEnemies { get { return enemies.Count; } }

    /// <summary>
    /// Each call wraps the current list in a new read-only view; after LoadEnemyDescs replaces the
    /// list, views obtained earlier still show the old one.
    /// </summary>
    public ReadOnlyCollection<EnemyDesc> Enemies { get { return new ReadOnlyCollection<EnemyDesc>(enemies); } } 

    public EnemyDescManager()
    {
        enemies = new List<EnemyDesc>();
    }

    /// <summary>
    /// Out-of-range indexes, negative or too large, give null instead of throwing.
    /// </summary>
    public EnemyDesc GetEnemy(int index)
    {
        if (index >= 0 && index < enemies.Count)
            return enemies[index];
        return null;
    }

    /// <summary>
    /// Linear search that returns the first descriptor with a matching name, so with duplicate
    /// names the later ones cannot be reached by name; null when none match.
    /// </summary>
    public EnemyDesc GetEnemy(string name)
    {
        foreach (EnemyDesc v in enemies)
            if (v.Name == name)
                return v;
        return null;
    }

    public void RemoveEnemy(EnemyDesc enemy)
    {
        enemies.Remove(enemy);
    }

    /// <summary>
    /// Removes only the first descriptor with that name and does nothing when the name is not
    /// found.
    /// </summary>
    public void RemoveEnemy(string enemyName)
    {
        EnemyDesc enemy = GetEnemy(enemyName);
        if (enemy != null)
            RemoveEnemy(enemy);
    }

    public void LoadEnemyDescs()
    {
        LoadEnemyDescs(DefaultEnemiesFilename);
    }

    public void SaveEnemyDescs()
    {
        SaveEnemyDescs(DefaultEnemiesFilename);
    }

    /// <summary>
    /// Replaces the whole list; if GenericIO returns null, an empty list is used so later calls
    /// never meet a null list.
    /// </summary>
    public void LoadEnemyDescs(string filename)
    {
        enemies = GenericIO<List<EnemyDesc>>.Load(filename);

        if (enemies == null)
            enemies = new List<EnemyDesc>();
    }

    /// <summary>
    /// Writes the list as it is now, including duplicates.
    /// </summary>
    public void SaveEnemyDescs(string filename)
    {
        GenericIO<List<EnemyDesc>>.Save(enemies, filename);
    }

    /// <summary>
    /// Appends even when a descriptor named Default already exists, and GetEnemy by name then keeps
    /// returning the earlier one.
    /// </summary>
    public void CreateDefaultEnemy()
    {
        EnemyDesc enemy = new EnemyDesc();

        enemy.Type = EnemyType.PingPong;
        enemy.Name = "Default";
        enemy.KillScore = 100;
        enemy.Speed = 200;
        enemy.CollisionCircleRadius = 5;

        enemies.Add(enemy);
    }

    /// <summary>
    /// Creates the instance only once; calling it again keeps the existing list, while calling it
    /// after Destroy starts a new empty one.
    /// </summary>
    public static void Create()
    {
        if (instance == null)
            instance = new EnemyDescManager();
    }

    public static void Destroy()
    {
        instance = null;
    }
};

#endregion Enemy

#region Game

/// <summary>
/// Only NormalGame is set explicitly, so TimeTrial is 1 and CoopGame is 2.
/// </summary>
public enum GameType
{
    NormalGame = 0,
    TimeTrial,
    CoopGame
}

public enum GameDifficulty
{
    Easy = 0,
    Medium = 1,
    Hard = 2
}

#endregion Game
};
