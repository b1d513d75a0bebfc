/*
 * An immutable result of a level: whether it finished, whether it finished with a win, the time
 * taken, an optional best time and a star count. All of these are set once in the constructor, and
 * the count is unsigned.
 */
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.World {
  public class LevelCompletedData {
    public readonly bool levelFinished, levelFinishedAndWon;
    public readonly float time;
    public readonly Option<float> bestTime;
    public readonly uint stars;

    public LevelCompletedData(bool levelFinished, bool levelFinishedAndWon, float time, Option<float> bestTime, uint stars) {
      this.levelFinished = levelFinished;
      this.levelFinishedAndWon = levelFinishedAndWon;
      this.time = time;
      this.bestTime = bestTime;
      this.stars = stars;
    }
  }
}
