/*
 * Stores the given card-table entry, then builds the model and sound effects; the per-frame and
 * physics updates are left empty.
 */
using UnityEngine;

using CardDefense;

public class InfoCharacter : Character
{
    public InfoCharacter()
        : base()
    {
    }

    public override void Init(CardTable.Item pData)
    {
        this.chrData = pData;
        this.InitModel();
        this.InitSfx();
    }

    protected override void FixedUpdate()
    {
    }

    protected override void Update()
    {
    }
}
