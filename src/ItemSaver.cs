using UnityEngine;
using Alvitec.FarLoneSails;
using Alvitec.FarLoneSails.SaveGame;

/// <summary>
/// Just for items, if an item has more parameters make an extra script which overrides the Savable class
/// </summary>
[RequireComponent (typeof(Item))]
public sealed class ItemSaver : Savable
{
    /// <summary>
    /// Written in place of a parent id when the item has no Savable parent. A real instance id with
    /// this value would load as no parent.
    /// </summary>
    private const int noParentInstanceId = 999999;

    private Item item;
    private ItemData data;
    private FlatBuffers.ByteBuffer _bb;
    private Savable parentSavable;

    private void Awake()
    {
        item = GetComponent<Item>();
    }

    public override void LoadState(byte[] buffer)
    {
        // Runs before the identifier check, so it happens even for unreadable data.
        item.OnPostProcess(); //Prepare for load if item has no internal script 

        //Extract the FlatBuffer
        _bb = new FlatBuffers.ByteBuffer(buffer);

        //Check if flatbuffer is fine
        if (!ItemData.ItemDataBufferHasIdentifier(_bb))
        {
            Debug.LogError("ItemSaver: Could read identifier from " + gameObject.name);
            return;
        }

        data = ItemData.GetRootAsItemData(_bb);

        //Disable physics before setting parent
        item.EnablePhysics(false);

        transform.position = DataSaver.FBVec3(data.Pos);

        if (data.Parent != noParentInstanceId)
        {
            // Parent ids come from GetInstanceID at save time and must resolve through the
            // SaveManager on load.
            item.SetOrginalParent(API.SaveManager.GetSavableByInstanceId(data.Parent).gameObject.transform);
        }

        //Enable physics again
        item.EnablePhysics(true);

        if (data.IsTaken) 
        {
            // Runs only after physics is enabled again.
            API.Character.TakeItem(item);
        }
    }

    /// <summary>
    /// Returns a buffer and loads the current state in the flatbuffer
    /// </summary>
    protected override byte[] SaveState()
    {
        //Clear data in case of last use
        fbb.Clear();

        //Start buffer
        ItemData.StartItemData(fbb);

        //Set data
        ItemData.AddPos(fbb, DataSaver.FBVec3(fbb, transform.position));

        // Reset on every save so a parent from an earlier save is never reused.
        parentSavable = null;
        if (item.GetOriginalParent() != null)
        {
            parentSavable = item.GetOriginalParent().GetComponent<Savable>();
        }
        
        if (parentSavable != null)
        {
            ItemData.AddParent(fbb, parentSavable.GetInstanceID());
        }
        else
        {
            ItemData.AddParent(fbb, noParentInstanceId);
        }

        ItemData.AddIsTaken(fbb, item.IsTaken());

        //End and finish buffer
        var offset = ItemData.EndItemData(fbb);
        ItemData.FinishItemDataBuffer(fbb, offset);

        // Only the used part of the reused builder is returned.
        return fbb.SizedByteArray();
    }

    /// <summary>
    /// Get the item
    /// </summary>
    public Item GetItem ()
    {
        return item;
    }
}
