// Stand-in for InControl: player actions whose pressed state the host sets.
namespace InControl;

public abstract class PlayerActionSet { }

public class PlayerAction(string name, PlayerActionSet owner) {
  public string Name { get; } = name;
  public PlayerActionSet Owner { get; } = owner;
  public bool IsPressed { get; set; }
}
