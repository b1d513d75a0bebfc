/*
 * A shared InControl action set. One static PlayerActions instance is created when the class is
 * first used, and it registers ten named actions. The constructor only names the actions and adds
 * no bindings. TankPlayUI reads its x action for firing.
 */
using InControl;

namespace com.beltelor.LORVARELGame.Components.Controller {
public static class InputController {
  public class PlayerActions : PlayerActionSet {
    public readonly PlayerAction a, b, x, y, left, right, leftTrigger, rightTrigger, downKey, zeroKey;

    public PlayerActions() {
      a = new PlayerAction("A", this);
      b = new PlayerAction("B", this);
      x = new PlayerAction("X", this);
      y = new PlayerAction("Y", this);
      left = new PlayerAction("Left", this);
      right = new PlayerAction("Right", this);
      leftTrigger = new PlayerAction("LeftTrigger", this);
      rightTrigger = new PlayerAction("RightTrigger", this);
      downKey = new PlayerAction("DownKey", this);
      zeroKey = new PlayerAction("ZeroKey", this);
    }
  }

  public static readonly PlayerActions playerActions = new PlayerActions();
}
}
