/*
 * Wraps a WorldBinding in a read-only field set once at construction.
 */
namespace Assets.Code.Models {
  public class WorldModel {
    public readonly WorldBinding binding;

    public WorldModel(WorldBinding binding) { this.binding = binding; }
  }
}
