/*
 * Holds fixed game-wide values, including the 1280x720 native resolution used for the final render
 * target, and turns a star count into three on/off flags.
 */
namespace EcoFishSetupInfo
{
  public class GameConstants
  {
    public const int NativeGameWidth = 1280;
    public const int NativeGameHeight = 720;
    public const string GameVersion = "0.1.6";

    /// <summary>
    /// Any count other than 1, 2 or 3, such as 0, a negative number or 4, gives all three flags
    /// false.
    /// </summary>
    public static bool[] ConvertRatingToStars(int numStars)
    {
      bool[] stars = new bool[3];

      switch (numStars)
      {
        case 3:
          stars[0] = true;
          stars[1] = true;
          stars[2] = true;
          break;
        case 2:
          stars[0] = true;
          stars[1] = false;
          stars[2] = true;
          break;
        case 1:
          stars[0] = true;
          stars[1] = false;
          stars[2] = false;
          break;
        default:
          stars[0] = false;
          stars[1] = false;
          stars[2] = false;
          break;
      }

      return stars;
    }
  }


}
