/*
 * Holds the world models as an immutable array plus game prefs; AllCars is empty.
 */
using System.Collections.Immutable;
using Assets.Code.Models;

namespace Assets.Code.Init {
  public class ModelsInitPart {
    public ImmutableArray<WorldModel> wModels;
    public GamePrefs gamePrefs;

    public class AllCars {}
  }
}
