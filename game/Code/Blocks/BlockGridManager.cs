/*
 * Keeps a sparse map from integer grid points to placed blocks, and converts between world and
 * grid positions using an origin and a cell size. The constructor snaps every Block under the
 * level into the map and takes the lowest occupied row as the floor. It then starts a per-frame
 * timer that drops moving blocks one cell per fall interval, and finally publishes itself as the
 * static current grid, which Dispose clears. Queries test whether the car overlaps a cell, and
 * pick a random free cell on top of a block for spawning creatures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Code.Blocks {
  public class BlockGridManager : IDisposable {
    public record Args(
      Vector2 origin, float cellSize, float fallInterval, Vector2 carSize,
      CreatureSpawner[] creatureSpawners, BaseCar car, MinecraftLevel level
    );

    public static Option<BlockGridManager> current { get; private set; }

    readonly Args args;
    readonly Dictionary<Point2D, Block> blocks = new Dictionary<Point2D, Block>();
    readonly int floor;
    readonly IDisposable falling;
    Rng rng = Rng.now;

    public BlockGridManager(Args args) {
      this.args = args;
      foreach (var block in args.level.GetComponentsInChildren<Block>()) add(block);
      floor = blocks.Count == 0 ? 0 : blocks.Keys.Min(p => p.y);
      var sinceFall = 0f;
      falling = ASync.EveryFrame(() => {
        sinceFall += Time.deltaTime;
        // Resetting to 0 instead of subtracting the interval means at most one fall step runs per
        // frame, and any leftover time is dropped.
        if (sinceFall >= args.fallInterval) {
          sinceFall = 0;
          fallMovingBlocks();
        }
        return true;
      });
      current = this.some();
    }

    public Vector3 gridToWorldPos(Point2D point) =>
      args.origin + new Vector2(point.x, point.y) * args.cellSize;

    public Point2D worldToGridPos(Vector2 position) {
      var local = (position - args.origin) / args.cellSize;
      // Rounds to the nearest cell: with origin (0,0) and cell size 1, world (2.4, -0.6) maps to
      // (2, -1). MathF.Round rounds exact halves to even, so 2.5 becomes 2.
      return new Point2D((int) MathF.Round(local.x), (int) MathF.Round(local.y));
    }

    public void add(Block block) {
      var point = worldToGridPos(block.transform.position);
      block.transform.position = gridToWorldPos(point);
      blocks[point] = block;
    }

    public Option<Block> getBlock(Point2D point) =>
      blocks.TryGetValue(point, out var block) && block ? block.some() : Option<Block>.None;

    public bool carIntersectsWithSquare(Point2D point) {
      var distance = (Vector2) gridToWorldPos(point) - (Vector2) args.car.transform.position;
      // Two boxes overlap when the centre distance on each axis is below half the sum of their
      // sizes. A 2x1 car with cells of size 1 gives a reach of (1.5, 1): a cell 1.4 to the side
      // counts, and one exactly 1.5 away does not.
      var reach = (args.carSize + new Vector2(args.cellSize, args.cellSize)) / 2;
      return Math.Abs(distance.x) < reach.x && Math.Abs(distance.y) < reach.y;
    }

    public Option<Vector3> getMonsterSpawnPosition(float distanceFromPlayer, float distanceToSpawn) {
      var player = args.car.transform.position;
      var taken = new HashSet<Point2D>(
        args.creatureSpawners
          .SelectMany(s => s.spawnedCreatures)
          .Where(c => c)
          .Select(c => worldToGridPos(c.transform.position))
      );
      return blocks
        .Where(kv => kv.Value)
        .Select(kv => new Point2D(kv.Key.x, kv.Key.y + 1))
        .Where(p => {
          // Only horizontal distance counts. With distanceFromPlayer 5 and distanceToSpawn 3, a
          // cell 6 units to either side qualifies, while cells 4 or 9 units away do not.
          var distance = Math.Abs(gridToWorldPos(p).x - player.x);
          return distance >= distanceFromPlayer && distance <= distanceFromPlayer + distanceToSpawn
            && getBlock(p).isNone && !taken.Contains(p);
        })
        .Select(gridToWorldPos)
        .ToArray()
        .random(ref rng);
    }

    void fallMovingBlocks() {
      // Lowest blocks move first, and ToArray takes a snapshot so the map can be edited inside the
      // loop. A stack of moving blocks at rows 1 and 2 above an empty row 0 therefore moves down
      // one cell together in a single step.
      foreach (var kv in blocks.Where(kv => kv.Value && kv.Value.isMovingBlock).OrderBy(kv => kv.Key.y).ToArray()) {
        var below = new Point2D(kv.Key.x, kv.Key.y - 1);
        if (below.y < floor || getBlock(below).isSome) continue;
        blocks.Remove(kv.Key);
        blocks[below] = kv.Value;
        kv.Value.transform.position = gridToWorldPos(below);
      }
    }

    public void Dispose() {
      falling.Dispose();
      current = Option<BlockGridManager>.None;
    }
  }
}
