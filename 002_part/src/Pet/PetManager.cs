using System.Linq;
using Hotfix.Core;
using UnityEngine;

/// <summary>
/// The pet layer: keeps the pets and their skills from the server's messages, sends the pet
/// requests, and raises the reroll, mutation, book and pet card events.
/// </summary>
public class PetManager : Manager<PetManager>
{
    public readonly MEvent<PET_TYPE_EVENT, object> OnEvent = new MEvent<PET_TYPE_EVENT, object>();

    /// <summary>The base values of the last reroll, shown once its animation ends.</summary>
    public Proto_PetInfo ResetResult;

    /// <summary>The pet book of the uid asked last.</summary>
    public Proto_SC_PetBook Book;

    protected override void OnInit()
    {
        NetManager net = Manager<NetManager>.Instance;
        net.Register(LSSPROTO.LSSPROTO_PET_LIST_FUNC, OnPetList);
        net.Register(LSSPROTO.LSSPROTO_PET_SKILL_FUNC, OnPetSkill);
        net.Register(LSSPROTO.LSSPROTO_PET_RESET_FUNC, OnPetReset);
        net.Register(LSSPROTO.LSSPROTO_PET_Mutation_FUNC, OnPetMutation);
        net.Register(LSSPROTO.LSSPROTO_PET_BOOK_FUNC, OnPetBook);
    }

    protected override void OnDestroy()
    {
        NetManager net = Manager<NetManager>.Instance;
        net.Unregister(LSSPROTO.LSSPROTO_PET_LIST_FUNC, OnPetList);
        net.Unregister(LSSPROTO.LSSPROTO_PET_SKILL_FUNC, OnPetSkill);
        net.Unregister(LSSPROTO.LSSPROTO_PET_RESET_FUNC, OnPetReset);
        net.Unregister(LSSPROTO.LSSPROTO_PET_Mutation_FUNC, OnPetMutation);
        net.Unregister(LSSPROTO.LSSPROTO_PET_BOOK_FUNC, OnPetBook);
    }

    private void OnPetList(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_PetList>(data);
        PlayerDataHolder.SetPetDatas(info.KUid, info.Pets);
    }

    private void OnPetSkill(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_PetSkill>(data);
        PlayerDataHolder.SetPetSkills(info.KUid, info.Index, info.Skills);
    }

    private void OnPetReset(byte[] data)
    {
        var info = NetManager.ReadMsg<Proto_SC_PetReset>(data);
        if (info.Type == "洗档")
        {
            ResetResult = info.Info;
            OnEvent.Dispatch(PET_TYPE_EVENT.RESET_FILE, info.Info);
        }
        else if (info.Type == "替换")
        {
            OnEvent.Dispatch(PET_TYPE_EVENT.REPLACE, null);
        }
    }

    private void OnPetMutation(byte[] data)
    {
        OnEvent.Dispatch(PET_TYPE_EVENT.RESETMUTATION, NetManager.ReadMsg<Proto_SC_PetMutation>(data));
    }

    private void OnPetBook(byte[] data)
    {
        Book = NetManager.ReadMsg<Proto_SC_PetBook>(data);
        OnEvent.Dispatch(PET_TYPE_EVENT.BOOK, Book);
    }

    private void SendAction(Proto_CS_PetAction action)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PET_ACTION_FUNC, action);
    }

    public void SendDropPet(string uid, int petIndex)
    {
        SendAction(new Proto_CS_PetAction { Type = "丢弃宠物", KUid = uid, Index = petIndex });
    }

    public void SendChangePetName(string uid, int petIndex, string name)
    {
        SendAction(new Proto_CS_PetAction { Type = "宠物改名", KUid = uid, Index = petIndex, Name = name });
    }

    public void ChangePetStatus(string uid, int petIndex, int status)
    {
        SendAction(new Proto_CS_PetAction { Type = "宠物状态", KUid = uid, Index = petIndex, Status = status });
    }

    /// <summary>Puts the bag item on the pet, or takes the pet's equipment off with bag index -1.</summary>
    public void SendPetEquip(string type, int bagIndex, int petIndex, string uid)
    {
        SendAction(new Proto_CS_PetAction { Type = type, KUid = uid, Index = petIndex, BagIndex = bagIndex });
    }

    /// <summary>Type "洗档" (with the cost type), "替换" or "取消洗档".</summary>
    public void SendPetReset(string type, string uid, int petIndex, int costType = 0)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PET_RESET_FUNC, new Proto_CS_PetReset { Type = type, KUid = uid, Index = petIndex, CostType = costType });
    }

    public void SendPetBook(string uid)
    {
        Manager<NetManager>.Instance.SendMessage(LSSPROTO.LSSPROTO_PET_BOOK_FUNC, new Proto_CS_PetBook { KUid = uid });
    }

    /// <summary>Opens the pet card, or refills it through SHOW_PETINFO while it is open.</summary>
    public void ShowPetInfo(PetInfoData data)
    {
        if (UIManager.OpenPanels.OfType<PetInfoPanel>().Any()) OnEvent.Dispatch(PET_TYPE_EVENT.SHOW_PETINFO, data);
        else UIManager.GetUIPanel<PetInfoPanel>().Open(data);
    }

    /// <summary>The sum of the pet's current base values.</summary>
    public int GetPetNowBaseValue(Proto_PetInfo info)
    {
        return info.Nowvitalbase + info.Nowstrbase + info.Nowtghbase + info.Nowquickbase + info.Nowmagicbase;
    }

    /// <summary>The sum of the pet's highest base values.</summary>
    public int GetPetTotalBaseValue(Proto_PetInfo info)
    {
        return info.Maxvitalbase + info.Maxstrbase + info.Maxtghbase + info.Maxquickbase + info.Maxmagicbase;
    }

    /// <summary>The five base values, vital, strength, toughness, quickness and magic.</summary>
    public int[] GetPetFileValue(Proto_PetInfo info)
    {
        return new[] { info.Nowvitalbase, info.Nowstrbase, info.Nowtghbase, info.Nowquickbase, info.Nowmagicbase };
    }

    /// <summary>The health icon of the injury level (0 = healthy, 4 and above = worst).</summary>
    public string GetHealthyStatus(int injury)
    {
        return $"assets/res/art/ui/atlastex/pet/icon_health0{Mathf.Clamp(injury + 1, 1, 5)}.png";
    }

    public string GetTribe(int tribe)
    {
        return Manager<cfg.ConfigManager>.Instance.GetTbTribeConfig().GetOrDefault(tribe)?.Name ?? "";
    }
}
