/*
 * Holds one sprite, loadingTextImage, and no behaviour.
 */
using UnityEngine;

namespace Assets.Code.GameType {
  public class DataForGameType {
    public Sprite loadingTextImage;
  }
}
