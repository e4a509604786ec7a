/*
 * Stores one player's results for a single level, matched by LevelName: a best score and a star
 * count for each of three modes, and a four-slot unlock array that starts all false.
 */
namespace EcoFishSetupInfo
{
public class LevelUserRecords
{
  public string LevelName {get; set; }
  public bool[] Unlocked  {get; set; }
  // Normal mode
  public int BestScoreNormal {get; set; }
  public int StarsNormal {get; set; }
  // Time trial
  public int BestScoreTimeTrial {get; set; }
  public int StarsTimeTrial {get; set; }
  // Coins mode
  public int BestScoreCoinsGame {get; set; }
  public int StarsCoinsGame {get; set; }

  public LevelUserRecords() {
    Unlocked = new bool[4];
    StarsNormal = 0; StarsTimeTrial = 0; StarsCoinsGame = 0;
  }

  /// <summary>
  /// Slots are fixed as NormalGame 0, TimeTrial 1, Survival 2 and CoinsGame 3; any other GameType
  /// changes nothing.
  /// </summary>
  public void UnlockLevel(GameType gameType) {
    switch (gameType) {
    case GameType.NormalGame:
      Unlocked[0] = true;
      break;
    case GameType.TimeTrial:
      Unlocked[1] = true;
      break;
    case GameType.Survival:
      Unlocked[2] = true;
      break;
    case GameType.CoinsGame:
      Unlocked[3] = true;
      break;
    default:
      break;
    }
  }
}
}
