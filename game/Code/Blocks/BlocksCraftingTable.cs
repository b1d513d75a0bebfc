/*
 * A designer-edited asset holding two-ingredient recipes. getFirstValidRecipe tries each
 * CraftingType in array order and returns the result of the first one whose two ingredients match
 * the given pair in either order, or nothing if none match. CraftingType has value equality, so
 * two entries with the same three references compare equal.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Crafting Table")]
  public class BlocksCraftingTable : ScriptableObject {
    [Serializable]
    public struct CraftingType : IEquatable<CraftingType> {
      [SerializeField, NotNull] BlockTypeCraftable _first;
      public BlockTypeCraftable first { get { return _first; } }

      [SerializeField, NotNull] BlockTypeCraftable _second;
      public BlockTypeCraftable second { get { return _second; } }

      [SerializeField, NotNull] BlockType _result;
      public BlockType result { get { return _result; } }

      /// <summary>
      /// The pair matches as given or swapped, so (A, B) and (B, A) craft the same thing; on a
      /// match the result is wrapped in an option, otherwise the option is empty.
      /// </summary>
      public Option<BlockType> craft(BlockTypeCraftable a, BlockTypeCraftable b) {
        return (
          (first == a && second == b) || (first == b && second == a)
        ).opt(_result);
      }

      /// <summary>
      /// The truth test on the reference picks the placeholder text when no block type is set.
      /// </summary>
      static string name(BlockType t) { return t ? t.name : "__none__"; }
      public override string ToString() {
        return string.Format("{0} + {1} = {2}", name(_first), name(_second), name(_result));
      }

      public CraftingType(BlockTypeCraftable _first, BlockTypeCraftable _second, BlockType _result) {
        this._first = _first;
        this._second = _second;
        this._result = _result;
      }

      public override int GetHashCode() {
        // The fields are folded with multiplier 397 and unassigned fields count as 0; unchecked
        // lets the products wrap on overflow instead of throwing.
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ (_first == null ? 0 : _first.GetHashCode());
          hashCode = (hashCode * 397) ^ (_second == null ? 0 : _second.GetHashCode());
          hashCode = (hashCode * 397) ^ (_result == null ? 0 : _result.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CraftingType other) {
        return _first.Equals(other._first) && _second.Equals(other._second) && _result.Equals(other._result);
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CraftingType && Equals((CraftingType) obj);
      }

      public static bool operator==(CraftingType left, CraftingType right) { return left.Equals(right); }
      public static bool operator!=(CraftingType left, CraftingType right) { return !left.Equals(right); }
    }

    [SerializeField] CraftingType[] _crafting;

    /// <summary>
    /// Order of the array decides ties: with recipes (A + B = C) then (B + A = D), the pair (A, B)
    /// yields C.
    /// </summary>
    public Option<BlockType> getFirstValidRecipe(BlockTypeCraftable first, BlockTypeCraftable second) {
      return _crafting.collectFirst(recipe => recipe.craft(first, second));
    }
  }
}
