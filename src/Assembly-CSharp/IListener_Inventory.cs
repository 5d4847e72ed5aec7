/// <summary>
/// Callbacks for inventory changes: the whole inventory modified, or one slot dropped (with the
/// amount), deleted, used or equipped.
/// </summary>
public interface IListener_Inventory
{
    void OnInventoryModified();

    void OnInventorySlotDropped(InventorySlot slot, int droppedAmount);

    void OnInventorySlotDeleted(InventorySlot slot);

    void OnInventorySlotUse(InventorySlot slot);

    void OnInventorySlotEquipped(InventorySlot slot);
}
