/*
 * Builds pet data for the pet screen tests and sends it as the server would. Pet fills a full
 * record with fixed stats and two skills. Wolf and Snake are u1's two pets; Snake carries a free
 * name, a lock, equipment, a mutation, and water in place of earth. The constructor sends both
 * characters' lists before any test runs. Dispose clears the static reroll tip flag so it does not
 * carry from one test to the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

/// <summary>Logged in as u1 (pets in slots 1 and 3) and u2 (one pet); the pet screen opens on u1.</summary>
public abstract class PetFixture : SettingsFixture
{
    /// <summary>
    /// The base stats sum to 90 now and 99 at most (20+30+25+10+5 and 24+32+25+12+6), which the
    /// panels show as 90/99; Slot 4 with two skills shows as 2/4.
    /// </summary>
    protected static Proto_PetInfo Pet(int index, string name, int power = 100) => new Proto_PetInfo
    {
        Index = index, Name = name, Power = power, Ai = 60, Tribe = 1, Earth = 35, Fire = 65, DepartureBattleStatus = 2, Pointvalue = 1, Rare = 1,
        Slot = 4, PetResetTime = 3, ResetInfo = new Proto_PetResetInfo(), MaxHp = 300, AttackPower = 40,
        Nowvitalbase = 20, Nowstrbase = 30, Nowtghbase = 25, Nowquickbase = 10, Nowmagicbase = 5,
        Maxvitalbase = 24, Maxstrbase = 32, Maxtghbase = 25, Maxquickbase = 12, Maxmagicbase = 6,
        PetSkills = { new Proto_TechData { Name = "攻击", Memo = "普通攻击", Use = true }, new Proto_TechData { Name = "防御" } }
    };

    protected static Proto_PetInfo Wolf => Pet(1, "红狼");

    protected static Proto_PetInfo Snake
    {
        get
        {
            Proto_PetInfo p = Pet(3, "草蛇", 250);
            (p.FreeName, p.LockStatus, p.Equip, p.Mutation, p.Earth, p.Water) = ("小青", 1, 1001, true, 0, 9);
            return p;
        }
    }

    protected PetFixture()
    {
        SendPets("u1", Wolf, Snake);
        SendPets("u2", Pet(0, "黑熊", 77));
    }

    protected void SendPets(string uid, params Proto_PetInfo[] pets) =>
        m_Client.Send(LSSPROTO.LSSPROTO_PET_LIST_FUNC, new Proto_SC_PetList { KUid = uid, Pets = { pets } });

    protected static PetMainPanel OpenMain()
    {
        UIManager.GetUIPanel<PetMainPanel>().Open(new OpenPetData());
        return Panel<PetMainPanel>();
    }

    /// <summary>
    /// Reads back, as T, the message the client sent with the given code; the default code is the
    /// pet action.
    /// </summary>
    protected T Sent<T>(LSSPROTO code = LSSPROTO.LSSPROTO_PET_ACTION_FUNC) where T : Google.Protobuf.IMessage<T>, new() => m_Client.Received<T>(code);

    protected static bool Active(string path) => Host.Find(path).activeInHierarchy;

    public override void Dispose()
    {
        PlayerDataHolder.ResetPetTipFlag = false;
        base.Dispose();
    }
}
