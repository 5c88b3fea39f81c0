/*
 * Spawns a destroy effect over a match-three cell. It loads the object at the given path as a
 * child of the cell, shifts it by the global tile offset so it sits above the tile, and destroys
 * the effect two seconds later.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        private void CreateDestroyAnimation(string path, MatchThreeCell currentCell)
        {

            var animationForLines = ObjectCreator<GameObject>.CreateGameObject(path, currentCell.transform);

            animationForLines.transform.position = currentCell.transform.position +
                                                   Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
           
            Destroy(animationForLines, 2f);
        }
    }
}
