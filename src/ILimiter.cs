// Missing game type, written from its callers: a set whose inventory size is limited (UserEquipments).
public interface ILimiter
{
    int InventoryMinCapacity { get; }

    void ResetInventorySize();

    void AddInventorySize(int size);
}
