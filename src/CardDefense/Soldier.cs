/*
 * Defines a summoned character that follows the pointer while held and is then dropped onto a
 * floor tile. Init subscribes to Fight's mousePosChanged. While untargetable is BeHeld, pointer
 * moves reposition it and the base update steps are skipped. Drop places it at the tile's
 * position, links the tile both ways and unsubscribes. The tile's soldier link is cleared when the
 * soldier leaves that tile or is destroyed.
 */
using UnityEngine;

namespace CardDefense
{
    public class Soldier : Character
    {
        public void Init(ChrType cType, CardTable.Item pData)
        {
            this.chrType = cType;

            base.Init(pData);
            moveWhenScouting = true;
            this.mFight.mousePosChanged += OnMousePosChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (!MonoSingleton<Fight>.IsNull())
            {
                this.mFight.mousePosChanged -= OnMousePosChanged;
            }
            // The link is cleared only if the tile still points to this soldier, so a newer
            // occupant stays linked.
            if (linkedTile != null && linkedTile.soldier == this)
            {
                linkedTile.soldier = null;
            }
        }

        void OnMousePosChanged(Vector3 v3Pos)
        {
            if (untargetable != Character.Untargetable.BeHeld)
            {
                return;
            }

            if (debug) Utils.DebugLogFormat("OnMousePosChanged " + v3Pos);

            // Depth comes from the scene depth at that point plus offsetZ.
            v3Pos.z = Utils.GetSceneObjectPosZ(v3Pos) + offsetZ;
            base.transform.localPosition = v3Pos;
        }

        /// <summary>
        /// Skipping the base step while held keeps Character logic from moving the soldier under
        /// the pointer.
        /// </summary>
        protected override void FixedUpdate()
        {
            if (untargetable != Character.Untargetable.BeHeld)
            {
                base.FixedUpdate();
            }
        }
        protected override void Update()
        {
            if (untargetable != Character.Untargetable.BeHeld)
            {
                base.Update();
            }
        }

        public void Drop(UIFloorTile pTile)
        {
            // Clearing BeHeld lets the updates run again and makes OnMousePosChanged ignore
            // further moves.
            this.untargetable = Character.Untargetable.Null;
            int[] arrayOffset = pTile.offset;
            // offset[0] is the tile column and offset[1] the row, matching TileToPos(x, y).
            Vector3 v3Pos = Fight.TileToPos(arrayOffset[0], arrayOffset[1]);
            base.transform.localPosition = v3Pos;

            linkedTile = pTile;
            pTile.soldier = this;

            if (!MonoSingleton<Fight>.IsNull())
            {
                this.mFight.mousePosChanged -= OnMousePosChanged;
            }

            Audio.PlayOneShot(mFight.acSummon);
        }

        public override void UpdateLinkedTile()
        {
            if (mFight.floorTiles == null) return;
            // Keeps the previous tile. If the recomputed tile is null or has a different offset,
            // the old tile's soldier is cleared; the new tile's link is not set here.
            UIFloorTile currentTile = linkedTile;
            base.UpdateLinkedTile();
            if (currentTile != null)
            {
                if ((linkedTile == null)
                        || (currentTile.offset[0] != linkedTile.offset[0])
                        || (currentTile.offset[1] != linkedTile.offset[1]))
                {
                    currentTile.soldier = null;
                }
            }
        }
    }
}
