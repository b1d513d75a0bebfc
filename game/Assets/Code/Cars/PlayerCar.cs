/*
 * PlayerCar exposes its serialized CarSprites, which exposes a body placement holding the
 * transform where the body goes.
 */
using System;
using UnityEngine;

namespace Assets.Code.Cars {
public class PlayerCar : MonoBehaviour {
  [SerializeField] CarSprites _sprites;
  public CarSprites sprites => _sprites;
}

public class CarSprites : MonoBehaviour {
  [Serializable] public class BodyPlacement {
    public Transform placementSpot;
  }

  [SerializeField] BodyPlacement _bodyPlacement;
  public BodyPlacement bodyPlacement => _bodyPlacement;
}
}
