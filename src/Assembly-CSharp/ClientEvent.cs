/// <summary>
/// Client event codes with CE_None at zero, numbered in order from hits and respawn through item,
/// door, box and naming events.
/// </summary>
enum ClientEvent {
    CE_None,
    CE_HitPlayer,
    CE_RequestRespawn,
    CE_PickedItem,
    CE_DroppedItem,
    CE_Heal,
    CE_Door_Open,
    CE_Door_Close,
    CE_SpawnedItem,
    CE_Box_GetContents,
    CE_TryToTakeItemFromBox,
    CE_TryToAddItemToChest,
    CE_SetName,
    CE_ClientSpawnItemsList
}
