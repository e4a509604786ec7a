/*
 * Carries the outcome of a finished game; a new instance defaults to a menu quit, score -1, zero
 * stars and the company logo as the next screen, while GameType keeps its enum default.
 */
namespace EcoFishSetupInfo
{
  public class GameFinishedInfo
  {
    public GameFinishedInfo()
    {
      FinishReason = GameFinishReason.QuitThroughMenu;
      PlayerScore = -1;
      NumStars = 0;
      ScreenAfterGame = ScreenAfterGame.CompanyLogo;
    }

    public GameFinishReason FinishReason { get; set; }
    public GameType GameType { get; set; }
    public int PlayerScore { get; set; }
    public int NumStars { get; set; }
    public ScreenAfterGame ScreenAfterGame { get; set; }
    
  }
}
