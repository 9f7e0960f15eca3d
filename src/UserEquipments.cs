/*
 * Keeps the player's owned equipment of one kind, weapon or shield, chosen by the type field, and
 * keeps it in step with a REST backend under the Equipments route. Add, Remove, Commit and forging
 * send requests whose callbacks then patch the local list. UpdateSO pulls the server copy, and its
 * callback drops missing non-default items and merges the rest. Default items stay local: they are
 * skipped by every upload and kept when reconciling. Loot creates new items, or mails them to the
 * player when the inventory is full. Most members read the profile and spirits from
 * GameManager.instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class UserEquipments : MultiItemSO, ILimiter {
    /// <summary>
    /// Raised by AddCallback with the server response for each non-default Add, whether it
    /// succeeded or failed, before the returned id is written.
    /// </summary>
    public event Action<object, Exception, object> UserWeaponAddedCallback;

    /// <summary>
    /// Falls back to the default item in three cases: when there is no GameManager, when the spirit
    /// is not found, or when that spirit's equipped id for this type is not in the list. The spirit
    /// is the one passed in, or the profile's current one.
    /// </summary>
    public UserEquipment GetCurrent(EquipmentType type, UserSpirit spirit = null) {
        if (GameManager.instance == null) {
            return GetDefault(list);
        }
        UserSpirit usedSpirit = spirit;
        if (usedSpirit == null) {
            usedSpirit = GameManager.instance.userSpirits.GetFromId(GameManager.instance.playerProfil.user.spiritId);
        }
        if (usedSpirit == null) {
            return GetDefault(list);
        }
        UserEquipment equipment = null;
        if (type == EquipmentType.Weapon) {
            equipment = GetFromId(list, usedSpirit.WeaponId);
        } else if (type == EquipmentType.Shield) {
            equipment = GetFromId(list, usedSpirit.ShieldId);
        }
        if (equipment == null) {
            return GetDefault(list);
        } else {
            return equipment;
        }
    }

    /// <summary>
    /// The capacity comes from the user profile for the matching type. Any other type gives 0.
    /// </summary>
    public int InventorySize {
        get {
            switch (type) {
                case EquipmentType.Shield:
                    return GameManager.instance.playerProfil.user.inventoryShields;
                case EquipmentType.Weapon:
                    return GameManager.instance.playerProfil.user.inventoryWeapons;
                default:
                    return 0;
            }
        }
    }


    public const int INVENTORYMAXSIZE = 50;
    public const int FORGESTAT_MAX_TRY = 5;
    public const int FORGE_MAX_TRY = 10;


    /// <summary>
    /// Returns the same per-profile size as InventorySize, while InventoryMaxCapacity returns the
    /// fixed constant of 50.
    /// </summary>
    public int InventoryMaxSize {
        get { return InventorySize; }
    }

    public int InventoryMaxCapacity {
        get { return INVENTORYMAXSIZE; }
    }

    /// <summary>
    /// Only spare items count against the size. One item is taken off the count, along with items
    /// equipped on spirits and items being forged. For example, 12 items with 3 equipped and 1
    /// forging give 11 - 3 - 1 = 7, which is not full when InventorySize is 8.
    /// </summary>
    public bool IsInventoryFull {
        get {
            return (list.Count - 1) - GetEquipmentEquipedCount() - GetEquipmentForgingCount() >= InventorySize;
        }
    }

    /// <summary>
    /// Catalogue of base equipment, used for default entries and for generating stats.
    /// </summary>
    public Equipments equipments;
    public RarityComponents rarityComponents;
    public ForgeCalculator forgeCost;
    /// <summary>
    /// Owned items, including the local-only default ones.
    /// </summary>
    public List<UserEquipment> list = new List<UserEquipment>();
    /// <summary>
    /// Selects which request names, profile sizes and spirit slot ids are used.
    /// </summary>
    public EquipmentType type;

    /// <summary>
    /// The other set's list reference is taken over, so both sets then share one list.
    /// </summary>
    protected override void RestoreSet(object so) {
        UserEquipments so_ = (UserEquipments)so;
        list = so_.list;
    }

    /// <summary>
    /// The item joins the list at once. Non-default items are also posted, and AddCallback later
    /// writes the server id onto this same instance, which is passed as user state.
    /// </summary>
    public override void Add(BaseC item) {
        list.Add((UserEquipment)item);
        if (((UserEquipment)item).isDefault) {
            return;
        }
        string request = string.Empty;
        switch (type) {
            case EquipmentType.Shield:
                request = "AddOrUpdateShield";
                break;
            case EquipmentType.Weapon:
                request = "AddOrUpdateWeapon";
                break;
        }

        RestIO.instance.Request<UserEquipmentsS>("Equipments", request, ((UserEquipment)item).ConvertForServer(),
            new Action<object, Exception, object>[] { AddCallback }, item, false, true, RestIO.RESTMethod.POST);
    }

    /// <summary>
    /// Id and type are copied back only on success with a UserEquipmentsS response. Errors are just
    /// logged, and the item keeps its previous id.
    /// </summary>
    private void AddCallback(object obj, Exception error, object userState) {
        if (UserWeaponAddedCallback != null) {
            UserWeaponAddedCallback.Invoke(obj, error, userState);
        }
        if (error == null) {
            if (obj != null) {
                if (obj is UserEquipmentsS) {
                    ((UserEquipment)userState).id = ((UserEquipmentsS)obj).id;
                    ((UserEquipment)userState).type = type;
                    Debug.Log("UserEquipment (" + type + ") has been <color=red>commited</color>. Count = " + list.Count);
                }
            }
        } else {
            Debug.LogError("Equipment add error : " + error.Message + "\n" + error.StackTrace);
        }
    }

    /// <summary>
    /// The item is not removed here. DeleteCallback drops it after the server answers.
    /// </summary>
    public void Remove(BaseC item, Action<object, Exception, object> callback) {
        string request = string.Empty;
        switch (type) {
            case EquipmentType.Shield:
                request = "DeleteShield";
                break;
            case EquipmentType.Weapon:
                request = "DeleteWeapon";
                break;
        }

        RestIO.instance.Request<UserEquipmentsS[]>("Equipments", request, ((UserEquipment)item).ConvertForServer(),
            new Action<object, Exception, object>[] { callback, new Action<object, Exception, object>(DeleteCallback) }, item, true, false, RestIO.RESTMethod.POST);
    }

    /// <summary>
    /// All items go in one request. An empty array sends nothing, so neither callback runs.
    /// </summary>
    public void RemoveSeveral(BaseC[] items, Action<object, Exception, object> callback) {
        string request = string.Empty;
        switch (type) {
            case EquipmentType.Shield:
                request = "DeleteShields";
                break;
            case EquipmentType.Weapon:
                request = "DeleteWeapons";
                break;
        }
        if (items.Length > 0) {
            var tmpCallback = callback;

            var value = new UserEquipmentsS[items.Length];
            for (int i = 0; i < items.Length; ++i) {
                value[i] = ((UserEquipment)items[i]).ConvertForServer();
            }

            RestIO.instance.Request<UserEquipmentsS[]>(
                "Equipments", request,
                value,
                new Action<object, Exception, object>[] { tmpCallback, new Action<object, Exception, object>(RemoveSeveralCallBack) },
                items, true, false, RestIO.RESTMethod.POST
            );
        }
    }

    /// <summary>
    /// Items are removed locally on success and on any error other than InternetException. Only a
    /// connection failure keeps them in the list.
    /// </summary>
    private void RemoveSeveralCallBack(object obj, Exception error, object userState) {
        if (error == null) {
            var items = (BaseC[])userState;

            if (items.Length > 0) {
                for (int i = 0; i < items.Length; ++i) {
                    Remove(items[i]);
                }
            }
        } else {
            if (error is InternetException == false) {
                var items = (BaseC[])userState;

                if (items.Length > 0) {
                    for (int i = 0; i < items.Length; ++i) {
                        Remove(items[i]);
                    }
                }
            }
        }
    }

    public override void Remove(BaseC item) {
        list.Remove((UserEquipment)item);
    }

    /// <summary>
    /// Clears every item, defaults included, then recreates one Useless item for each default
    /// catalogue entry through Loot with forceDefault.
    /// </summary>
    public void ResetEquipment() {
        list.Clear();
        for (int i = 0, l = equipments.list.FindAll(eq => eq.isDefault).ToArray().Length; i < l; ++i)
            Loot(equipments.list.FindAll(eq => eq.isDefault)[i], Rarity.Useless, true);
    }
    /// <summary>
    /// Rebuilds the defaults only when GetDefault finds none, so repeated calls do not add
    /// duplicates.
    /// </summary>
    public void CheckEquipment() {
        if (GetDefault() == null) {
            for (int i = 0, l = equipments.list.FindAll(eq => eq.isDefault).ToArray().Length; i < l; ++i)
                Loot(equipments.list.FindAll(eq => eq.isDefault)[i], Rarity.Useless, true);
        }
    }

    /// <summary>
    /// Counts spirits whose slot id for this type resolves to a non-default item in this list. Two
    /// spirits pointing at the same item count twice.
    /// </summary>
    public int GetEquipmentEquipedCount() {
        int count = 0;
        List<UserSpirit> spirits = GameManager.instance.userSpirits.list;

        for (int i = 0; i < spirits.Count; i++) {
            if (type == EquipmentType.Weapon) {
                UserEquipment weapon = GetFromId(spirits[i].WeaponId);
                if (weapon != null && !weapon.isDefault) {
                    count++;
                }
            } else {
                UserEquipment shield = GetFromId(spirits[i].ShieldId);

                if (shield != null && !shield.isDefault) {
                    count++;
                }
            }
        }
        return count;
    }

    public int GetEquipmentForgingCount() {
        int count = 0;
        List<UserEquipment> items = null;
        items = list.FindAll(eq => eq.forging);
        if (items != null) {
            count = items.Count;
        }
        return count;
    }

    private void DeleteCallback(object obj, Exception error, object userState) {
        if (error == null) {
            Remove((BaseC)userState);
        } else {
            if (error is InternetException == false) {
                Remove((BaseC)userState);
            }
        }
    }

    /// <summary>
    /// Fetches this type's items for the profile's user id. UpdateSOCallback is listed before the
    /// caller's callback.
    /// </summary>
    public override void UpdateSO(object[] param, Action<object, Exception, object> callback, object userState, bool displayLoader = true) {
        string request = string.Empty;
        switch (type) {
            case EquipmentType.Shield:
                request = "GetShields";
                break;
            case EquipmentType.Weapon:
                request = "GetWeapons";
                break;
        }

        RestIO.instance.Request<UserEquipmentsS[]>("Equipments", request, GameManager.instance.playerProfil.user.userId,
            new Action<object, Exception, object>[] { new Action<object, Exception, object>(UpdateSOCallback), callback }, userState, displayLoader, true, RestIO.RESTMethod.GET);
    }

    /// <summary>
    /// Reconciles with the server. An empty answer first resets the list to defaults. Local
    /// non-default items the server no longer has are then dropped, and every server item is merged
    /// in.
    /// </summary>
    private void UpdateSOCallback(object obj, Exception error, object userState) {
        if (error == null) {
            if (obj != null && obj is UserEquipmentsS[]) {
                UserEquipmentsS[] equipments = ((UserEquipmentsS[])obj);
                if (equipments.Length == 0) {
                    ResetEquipment();
                }
                // Default items are kept even though the server never lists them.
                for (int IndexUserEquipment = 0; IndexUserEquipment < list.Count; ++IndexUserEquipment) {
                    UserEquipmentsS equipmentFound = Array.Find<UserEquipmentsS>(equipments, e => e.id == list[IndexUserEquipment].id);
                    if (equipmentFound == null && !list[IndexUserEquipment].isDefault) {
                        list.RemoveAt(IndexUserEquipment);
                        // The index steps back after RemoveAt so the item shifted into this slot
                        // is still checked. For example, ids [d, 5, 7] with server [7]: 5 is
                        // removed, the index returns to 1, and 7 is checked and kept.
                        --IndexUserEquipment;
                    }
                }
                for (int i = 0; i < equipments.Length; ++i) {
                    UpdateEquipment(equipments[i]);
                }
                Debug.Log("UserEquipment (" + type + ") has been <color=lime>updated</color>. Count = " + list.Count);
            } else {
                Debug.LogWarning("No UserEquipment " + type + " found ");
            }
        } else {
            Debug.LogError("UserEquipment " + type + " : " + error.Message + "\n" + error.StackTrace);
        }
    }

    /// <summary>
    /// Items are matched by id. A known item is overwritten field by field on the same instance, so
    /// references held elsewhere see the new values. An unknown id becomes a new item of this set's
    /// type and is appended.
    /// </summary>
    private void UpdateEquipment(UserEquipmentsS equipment) {
        UserEquipment ueqp = list.Find(e => e.id == equipment.id);

        if (ueqp != null) {
            ueqp.id = equipment.id;
            ueqp.equipmentId = equipment.equipmentId;
            ueqp.SetLinkedSpirit(equipment.linkedSpirit);
            ueqp.statModifier = new StatModifier() {
                atkModifier = equipment.modifier.atkModifier,
                jinraiAtkPowerModifier = equipment.modifier.jinraiAtkPowerModifier,
                jinraiDefPowerModifier = equipment.modifier.jinraiDefPowerModifier,
                jinraiMagPowerModifier = equipment.modifier.jinraiMagPowerModifier,
                percentCurHealthModifier = equipment.modifier.percentCurHealthModifier,
                defModifier = equipment.modifier.defModifier,
                dokiAtkCostModifier = equipment.modifier.dokiAtkCostModifier,
                dokiDefCostModifier = equipment.modifier.dokiDefCostModifier,
                dokiMagCostModifier = equipment.modifier.dokiMagCostModifier,
                dokiGenModifier = equipment.modifier.dokiGenModifier,
                dokiLvlModifier = equipment.modifier.dokiLvlModifier,
                healthModifier = equipment.modifier.healthModifier,
                rockRes = equipment.modifier.rockRes,
                paperRes = equipment.modifier.paperRes,
                scissorsRes = equipment.modifier.scissorsRes,
                percentAtkModifier = equipment.modifier.percentAtkModifier
            };
            ueqp.IsNew = equipment.isNew;
            // The server sends iteratorForge as JSON text, which is parsed here into an int array.
            ueqp.iteratorForge = JsonConvert.DeserializeObject<int[]>(equipment.iteratorForge);
            ueqp.forgedCount = equipment.forgedCount;
            ueqp.forging = equipment.forging;
            ueqp.rarity = (Rarity)equipment.rarity;
        } else {
            ueqp = new UserEquipment() {
                id = equipment.id,
                equipmentId = equipment.equipmentId,
                type = type,
                statModifier = new StatModifier() {
                    atkModifier = equipment.modifier.atkModifier,
                    jinraiAtkPowerModifier = equipment.modifier.jinraiAtkPowerModifier,
                    jinraiDefPowerModifier = equipment.modifier.jinraiDefPowerModifier,
                    jinraiMagPowerModifier = equipment.modifier.jinraiMagPowerModifier,
                    percentCurHealthModifier = equipment.modifier.percentCurHealthModifier,
                    defModifier = equipment.modifier.defModifier,
                    dokiAtkCostModifier = equipment.modifier.dokiAtkCostModifier,
                    dokiDefCostModifier = equipment.modifier.dokiDefCostModifier,
                    dokiMagCostModifier = equipment.modifier.dokiMagCostModifier,
                    dokiGenModifier = equipment.modifier.dokiGenModifier,
                    dokiLvlModifier = equipment.modifier.dokiLvlModifier,
                    healthModifier = equipment.modifier.healthModifier,
                    rockRes = equipment.modifier.rockRes,
                    paperRes = equipment.modifier.paperRes,
                    scissorsRes = equipment.modifier.scissorsRes,
                    percentAtkModifier = equipment.modifier.percentAtkModifier
                },
                forgedCount = equipment.forgedCount,
                forging = equipment.forging,
                rarity = (Rarity)equipment.rarity
            };
            ueqp.IsNew = equipment.isNew;
            ueqp.iteratorForge = JsonConvert.DeserializeObject<int[]>(equipment.iteratorForge);
            ueqp.SetLinkedSpirit(equipment.linkedSpirit);
            list.Add(ueqp);
        }
    }

    /// <summary>
    /// Posts every non-default item in one batch. ConvertForServer gives null when there are none.
    /// </summary>
    public override void Commit(object[] param, Action<object, Exception, object> callback = null, object userState = null, bool displayLoader = true) {
        string request = string.Empty;
        switch (type) {
            case EquipmentType.Shield:
                request = "AddOrUpdateShields";
                break;
            case EquipmentType.Weapon:
                request = "AddOrUpdateWeapons";
                break;
        }

        RestIO.instance.Request<UserEquipmentsS[]>("Equipments", request, ConvertForServer(),
            new Action<object, Exception, object>[] { new Action<object, Exception, object>(CommitCallback), callback }, userState, displayLoader, false, RestIO.RESTMethod.POST);
    }

    private void CommitCallback(object obj, Exception error, object userState) {
        if (error == null) {
            Debug.Log("UserEquipment (" + type + ") has been <color=red>commited</color>. Count = " + list.Count);
        } else {
            Debug.Log("**Equipement commit Error : " + error.Message + "\n" + error.StackTrace);
        }
    }
    /// <summary>
    /// A default item sends nothing, so no callback runs for it.
    /// </summary>
    public void CommitOne(UserEquipment item, bool showLoader = true) {
        string request = string.Empty;
        switch (type) {
            case EquipmentType.Shield:
                request = "AddOrUpdateShield";
                break;
            case EquipmentType.Weapon:
                request = "AddOrUpdateWeapon";
                break;
        }
        if (!item.isDefault)
            RestIO.instance.Request<UserEquipmentsS>("Equipments", request, item.ConvertForServer(),
                new Action<object, Exception, object>[] { new Action<object, Exception, object>(CommitOneCallback) }, null, showLoader, true, RestIO.RESTMethod.POST);
    }

    private void CommitOneCallback(object obj, Exception error, object userState) {
        if (error == null) {
            Debug.Log("UserEquipment (" + type + ") has been <color=red>commited</color>. Count = " + list.Count);
        } else {
            Debug.Log("Equipement commit Error : " + error.Message + "\n" + error.StackTrace);
        }
    }

    /// <summary>
    /// Returns null, not an empty array, when only default items exist.
    /// </summary>
    public UserEquipmentsS[] ConvertForServer() {
        UserEquipmentsS[] equipments = null;
        List<UserEquipment> equips = list.FindAll(e => !e.isDefault);
        if (equips != null && equips.Count > 0) {
            equipments = new UserEquipmentsS[equips.Count];
            for (int i = 0; i < equips.Count; ++i)
                equipments[i] = equips[i].ConvertForServer();
        }
        return equipments;
    }

    public override byte[] SerializeSet() {
        return list.ObjectToByteArray();
    }

    public override void DeserializeSet(byte[] data) {
        list = (List<UserEquipment>)ObjectSerializer.ByteArrayToObject(data);
    }

    /// <summary>
    /// Does nothing once forgedCount reaches FORGE_MAX_TRY. Otherwise the stat takes its next
    /// value, the forge cost is recomputed, and the item is posted without a loader.
    /// </summary>
    public void ForgeEquipmentSlot(UserEquipment userEquipment, StatModifier.ModifierType modifier, StatModifierStruct _forgeStruct) {
        if (userEquipment.forgedCount < FORGE_MAX_TRY) {
            StatModifierRange range = userEquipment.GetModifierRange(modifier);
            int newStatValue = GetNextStatValue(userEquipment, modifier, _forgeStruct);
            StatModifier.SetStat(range, ref userEquipment.statModifier, newStatValue);
            userEquipment.SetForgeCost();
            CommitOne(userEquipment, false);
        }
    }

    /// <summary>
    /// Adds a tenth of the stat's range, rounded, to the current value. For example, a range of 10
    /// to 47 with current value 30 gives 30 + round(37 / 10f) = 30 + 4 = 34. At the try limit the
    /// result is 0.
    /// </summary>
    public int GetNextStatValue(UserEquipment userEquipment, StatModifier.ModifierType modifier, StatModifierStruct _forgeStruct) {
        if (userEquipment.forgedCount >= FORGE_MAX_TRY) {
            return 0;
        }
        StatModifierRange range = userEquipment.GetModifierRange(modifier);
        return _forgeStruct.statValue + Mathf.RoundToInt((range.maxRange - range.minRange) / 10f);
    }

    /// <summary>
    /// Non-default catalogue items get random stats, and default ones are created only with
    /// forceDefault. When there is room, the method returns the last list element, which is the new
    /// item after Add. When the inventory is full, nothing is added: a message describing the item
    /// goes to the player, and the item that was not added is returned.
    /// </summary>
    public UserEquipment Loot(Equipment equipment, Rarity rarity, bool forceDefault = false) {
        UserEquipment userEquipment = null;
        if (!equipment.isDefault || forceDefault) {
            if (!equipment.isDefault) {
                userEquipment = CreateUserEquipment(equipment, rarity);
            } else {
                userEquipment = CreateUserEquipment(equipment, rarity, true);
            }
        }
        if (!IsInventoryFull) {
            if (!equipment.isDefault || forceDefault) {
                if (!equipment.isDefault) {
                    Add(userEquipment);
                } else {
                    Add(userEquipment);
                }
            }
            if (list.Count > 0) {
                return list[list.Count - 1];
            } else {
                return null;
            }
        } else {
            // The attachment describes the item by catalogue id, weapon or shield kind, and rarity
            // name.
            EmailsS.Attachment attachment = new EmailsS.Attachment() {
                attachmentId = equipment.id,
                count = 1,
                type = ((equipment.equipmentType == EquipmentType.Weapon) ? EmailsS.AttachmentType.Weapon : EmailsS.AttachmentType.Shield),
                other = rarity.ToString()
            };
            // The player is both sender and recipient. OnMessageSent runs after the send.
            GameManager.instance.inGameMessages.Send(new EmailsS() { destinationId = GameManager.instance.playerProfil.user.userId, senderId = GameManager.instance.playerProfil.user.userId, message = "##Emails:EquipmentInventoryFullMessage##", attachment = attachment, type = (int)EmailsS.MessageType.InventoryFull }, OnMessageSent, null, false);
        }
        return userEquipment;
    }

    /// <summary>
    /// On success the message list is refreshed from the server without a loader.
    /// </summary>
    void OnMessageSent(object obj, Exception error, object userState) {
        if (error == null) {
            GameManager.instance.inGameMessages.UpdateSO(null, null, null, false);
        } else {
            Debug.LogError("FullInventory : Failed to send equipment.");
        }
    }

    /// <summary>
    /// A spiritId of 0 or less becomes -1 as the linked spirit. Default items get an id that is
    /// unique in the list, plus fixed default stats. Other items start with id 0, which AddCallback
    /// replaces with the server id, and get random stats for their rarity. atkModifier is forced to
    /// 5 while the NeedSpecificChest tutorial question returns true.
    /// </summary>
    public UserEquipment CreateUserEquipment(Equipment equipment, Rarity rarity, bool defaultEquipment = false) {
        int idLInkedSpirit = equipment.spiritId > 0 ? equipment.spiritId : -1;

        UserEquipment userEquipment = null;
        if (defaultEquipment) {
            userEquipment = new UserEquipment(GetUnicId(list), equipment.id, rarity, equipments.stats.GetDefaultModifier(equipment.equipmentType), type, idLInkedSpirit, true);
        } else {
            userEquipment = new UserEquipment(0, equipment.id, rarity, equipments.stats.GetRandomModifiers(equipment.equipmentType, rarity), type, idLInkedSpirit, equipment.isDefault);
            if (TutorialManager.TutorialQuestion("NeedSpecificChest")) {
                userEquipment.statModifier.atkModifier = 5;
            }
        }
        return userEquipment;
    }
    public UserEquipment Loot(int id, Rarity rarity, bool forceDefault = false) {
        return Loot(equipments.GetFromId(id), rarity, forceDefault);
    }

    /// <summary>
    /// Rerolls an owned item in place. A fresh item is built from its catalogue entry and rarity,
    /// its stats and forge iterator are copied over, and forgedCount is reset to 0. An unknown
    /// catalogue id leaves the item unchanged. Nothing is added to the list.
    /// </summary>
    public UserEquipment Loot(UserEquipment equipment, Rarity rarity, bool forceDefault = false) {
        Equipment baseWeaponData = null;
        switch (equipment.type) {
            case EquipmentType.Weapon:
                baseWeaponData = GameManager.instance.weapons.GetFromId(equipment.equipmentId);
                break;
            case EquipmentType.Shield:
                baseWeaponData = GameManager.instance.shields.GetFromId(equipment.equipmentId);
                break;
        }
        if (baseWeaponData != null) {
            UserEquipment newEquipment = CreateUserEquipment(baseWeaponData, equipment.rarity);
            equipment.forgedCount = 0;
            equipment.iteratorForge = newEquipment.iteratorForge;
            equipment.statModifier = newEquipment.statModifier;
        }
        return equipment;
    }
    public UserEquipment[] GetEquipments(int equipmentId) {
        return list.FindAll(e => e.equipmentId == equipmentId).ToArray();
    }

    public UserEquipment GetRandomEquipment() {
        return list[UnityEngine.Random.Range(0, list.Count - 1)];
    }

    public int InventoryMinCapacity {
        get {
            throw new NotImplementedException();
        }
    }

    public void ResetInventorySize() {
        throw new NotImplementedException();
    }

    public void AddInventorySize(int size) {
        throw new NotImplementedException();
    }

    public UserEquipment GetFromId(int id) {
        return GetFromId(list, id);
    }

    public UserEquipment GetDefault() {
        return GetDefault(list);
    }

    /// <summary>
    /// Rarity comes from the number of stats: the count minus one, so three stats give rarity value
    /// 2, and a null stat list gives 0. Default items are skipped. Stats are then regenerated for
    /// that rarity.
    /// </summary>
    public void SetUserEquipmentsRarity(Action<object, Exception, object> callback) {
        for (int i = 0; i < list.Count; i++) {
            if (!list[i].isDefault) {
                int rarityKey = 0;
                List<StatModifierStruct> equipmentStats = list[i].statModifier.GetStatsStruct();
                if (equipmentStats != null) {
                    rarityKey = equipmentStats.Count - 1;
                }
                list[i].rarity = (Rarity)rarityKey;
            }
        }
        RegenerateEquipmentStat(callback);
    }

    /// <summary>
    /// Rerolls every non-default item. When the list holds more than one item, the batch is
    /// committed. Otherwise the completion handler runs directly. Either way, the caller's callback
    /// travels as user state.
    /// </summary>
    private void RegenerateEquipmentStat(Action<object, Exception, object> callback) {
        for (int i = 0; i < list.Count; i++) {
            if (!list[i].isDefault) {
                list[i] = Loot(list[i], list[i].rarity);
            }
        }
        if (list.Count > 1) {
            Commit(null, RegenerateEquipmentStat, callback);
        } else {
            RegenerateEquipmentStat(null, null, callback);
        }
    }

    /// <summary>
    /// On success this marks the profile's regen flag for this type, commits the profile, and then
    /// calls the callback passed as user state. On failure it shows a Yes/No network-error popup,
    /// and closing that popup quits the application.
    /// </summary>
    private void RegenerateEquipmentStat(object obj, Exception error, object userSate) {
        if (error == null) {
            Debug.Log("Equipment Regenerated");
            switch (type) {
                case EquipmentType.Shield:
                    GameManager.instance.playerProfil.user.regenShield = true;
                    break;
                case EquipmentType.Weapon:
                    GameManager.instance.playerProfil.user.regenWeapon = true;
                    break;
            }
            GameManager.instance.playerProfil.Commit(null, null, null);
            ((Action<object, Exception, object>)userSate)(obj, error, userSate);
        } else {
            PopUpInfo popup = PopUpManager.Instance.Show(
                                PopUpManager.PopUpType.YesNo,
                                TranslationManager.GetTranslationStatic("Errors", "TryLaterMessage"),
                                TranslationManager.GetTranslationStatic("Errors", "NetworkErrorTitle"), string.Empty
                            ) as PopUpInfo;
            popup.SetCloseCallBack(popup_Callback);
            Debug.Log("Equipment Regenerated ERROR");
        }
    }

    private void popup_Callback() {
        Application.Quit();
    }
}
