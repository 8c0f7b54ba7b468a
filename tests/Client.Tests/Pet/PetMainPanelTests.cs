/*
 * Drives the main pet screen through clicks and server replies for the fixture's characters. Each
 * test opens the screen on u1 and clicks named objects through Host. It reads the requests the
 * client sent through Sent or m_Client.Received, then sends a server update and checks that the
 * screen redraws from it. Head buttons are numbered one above the pet index, so Com_PetHeadBtn_2
 * is the wolf at index 1 and Com_PetHeadBtn_4 is the snake at index 3.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static ClientHarness;

public class PetMainPanelTests : PetFixture
{
    [Fact]
    public void OpensOnTheFirstPetAndEachTabShowsItsPart()
    {
        PetMainPanel panel = OpenMain();
        // The screen opens on the wolf, showing Power 100 as the rate and Ai 60 as the value
        // beside it.
        Assert.Equal(("宠物属性", "红狼", "100", "60", "龙"), (Text("Txt_Title"), Text("Txt_PetName"), Text("Txt_Rate"), Text("Txt_Loyalty"), Text("Com_Race/Txt_Race")));
        // Element values show in tenths: Earth 35 becomes 3 and Fire 65 becomes 6. The Hp text is
        // MaxHp 300.
        Assert.Equal(("3", "6", "战 斗", "300"), (Text("Com_AttributeLand/Txt_Value"), Text("Com_AttributeFire/Txt_Value"), Text("Btn_More/Text"), Text("Com_PetAttribute/Txt_Hp")));
        // Water is 0, so its row is hidden. Slot 0 is empty, so the first head has no picture. The
        // wolf is not mutated, so the left-more button stays off.
        Assert.False(Active("Com_AttributeWater") || Active("Com_PetHeadBtn_1/Img_Head") || Active("Btn_LeftMore"));
        // Pointvalue 1 lights the red dot on the wolf's head and on the Bp button.
        Assert.True(Active("Com_PetHeadBtn_2/Obj_Red") && Active("Btn_Bp/dot") && Active("Com_PetAttribute"));
        Assert.Equal(("未配置", "-9", "assets/res/character/0.png"), (Text("Com_GostEquip/Txt_Name"), Text("Com_PetAttrStatus/Txt_Value"), Host.Find("Com_PetAnimator/Img_Model").GetComponent<UnityEngine.UI.Image>().sprite.name));

        Host.Click("Com_PetHeadBtn_4/Tog_Head");
        // The snake shows its FreeName in place of Name, Power 250, and the name of equipment
        // 1001.
        Assert.Equal(("小青", "250", "铁剑"), (Text("Txt_PetName"), Text("Txt_Rate"), Text("Com_GostEquip/Txt_Name")));
        // The mutation brings up the left-more button and moves the Bp button under Obj_LeftMore.
        Assert.True(Active("Btn_LeftMore") && Host.Find("Btn_Bp").transform.parent.name == "Obj_LeftMore");
        Host.Click("Tog_Tab_2");
        // 90/99 is the sum of the current and max base stats, and 30/32 is Nowstrbase over
        // Maxstrbase.
        Assert.Equal(("宠物档值", "90/99", "30/32"), (Text("Txt_Title"), Text("Com_PetAttributeBar/Txt_Total"), Text("Com_Atk/Txt_Value")));
        Assert.False(Active("Com_PetAttribute"));
        Host.Click("Tog_Tab_3");
        // Two skills against Slot 4 give 2/4, and the third skill row stays hidden.
        Assert.Equal(("宠物技能", "2/4", "防御"), (Text("Txt_Title"), Text("Com_PetSkill/Txt_Slot"), Text("Com_PetSkill/Com_Skill2/Txt_Name")));
        Assert.False(Active("Com_PetSkill/Com_Skill3"));
        Host.Click("Com_PetSkill/Com_Skill1");
        Assert.Equal("普通攻击", Text("Txt_Memo"));
        Host.Click("Tog_Tab_4");
        Assert.Equal(("宠物洗档", "小青", "20 30 25 10 5"), (Text("Txt_Title"), Text("Com_PetRefinement/Txt_Name"), Text("Com_PetRefinement/Txt_Before")));
        Assert.False(Active("Obj_Basic"));
        Host.Click("Tog_Tab_5");
        // Opening the book tab sends a book request for the current character.
        Assert.Equal(("宠物图鉴", "u1"), (Text("Txt_Title"), Sent<Proto_CS_PetBook>(LSSPROTO.LSSPROTO_PET_BOOK_FUNC).KUid));
        m_Client.Send(LSSPROTO.LSSPROTO_PET_BOOK_FUNC, new Proto_SC_PetBook { KUid = "u1", Pets = { new Proto_PetBond_Pet { Have = true }, new Proto_PetBond_Pet() } });
        // One of the two book entries has Have set, which gives 1/2.
        Assert.Equal("1/2", Text("Com_PetBook/Txt_Count"));
        Assert.False(Active("Obj_Show") || Active("Obj_Hide"));
        Host.Click("Tog_Tab_1");
        Assert.False(Active("Com_PetBook"));
        // Going back to the first tab keeps the snake selected.
        Assert.Equal("小青", Text("Txt_PetName"));
        Host.Click("Btn_Close");
        Assert.Null(Panel<PetMainPanel>());
    }

    [Fact]
    public void EachActionReachesTheServerAndItsUpdateRedraws()
    {
        OpenMain();
        // Each action is opened from its button and confirmed where a dialog appears; the test
        // then checks the request the client sent.
        Host.Click("Btn_Downarrow");
        Host.Click("Btn_Discard");
        Assert.Equal(("您确定丢弃[<color=#FF0000>红狼</color>]宠物吗？", "丢 弃"), (Text("Txt_Content"), Text("Txt_Confirm")));
        Host.Click("Btn_Confirm");
        var drop = Sent<Proto_CS_PetAction>();
        // The drop request names the character and the wolf's index 1.
        Assert.Equal(("丢弃宠物", "u1", 1), (drop.Type, drop.KUid, drop.Index));
        Host.Click("Btn_Downarrow");
        Host.Click("Btn_ChangeName");
        Assert.Equal(("名字更改", "红狼"), (Text("ChangeNamePanel/Txt_Title"), Host.Find("ITxt_Name").GetComponent<TMPro.TMP_InputField>().text));
        Host.Type("ITxt_Name", "阿红");
        Host.Click("Btn_Confirm");
        var rename = Sent<Proto_CS_PetAction>();
        Assert.Equal(("宠物改名", "阿红", 1), (rename.Type, rename.Name, rename.Index));
        Host.Click("Btn_More");
        Host.Click("Btn_Rest");
        var status = Sent<Proto_CS_PetAction>();
        Assert.Equal(("宠物状态", (int)PetDepartureBattleStatus.Rest), (status.Type, status.Status));
        Host.Click("Btn_More");
        // A press away from the more menu closes it after one frame.
        Host.MouseDown(0, new Vector3(500, 500));
        Frames(1);
        Assert.False(Active("Obj_More"));
        Host.Click("Btn_Add");
        // Btn_Add opens the item picker with Kind 1 for the wolf. The wolf has nothing equipped,
        // so the equipment slot opens the same picker with Kind 3.
        Assert.Equal((1, "u1", 1), (Panel<ChoseItemPanel>().Kind, Panel<ChoseItemPanel>().Uid, Panel<ChoseItemPanel>().PetIndex));
        Host.Click("Com_GostEquip");
        Assert.Equal((3, 1), (Panel<ChoseItemPanel>().Kind, Panel<ChoseItemPanel>().PetIndex));
        Host.Click("Btn_Bp");
        Assert.Equal(("u1", 1), (Panel<PetBpPanel>().Data.uid, Panel<PetBpPanel>().Data.index));

        // The server's update carries the new name, status 0 and no points, so the name, the
        // status label and both dots must all redraw.
        Proto_PetInfo wolf = Wolf;
        (wolf.FreeName, wolf.DepartureBattleStatus, wolf.Pointvalue) = ("阿红", 0, 0);
        SendPets("u1", wolf, Snake);
        Assert.Equal(("阿红", "休 息"), (Text("Txt_PetName"), Text("Btn_More/Text")));
        Assert.False(Active("Btn_Bp/dot") || Active("Com_PetHeadBtn_2/Obj_Red"));
        // A skill update for index 1 with one skill brings the count down to 1/4.
        m_Client.Send(LSSPROTO.LSSPROTO_PET_SKILL_FUNC, new Proto_SC_PetSkill { KUid = "u1", Index = 1, Skills = { new Proto_TechData { Name = "咬" } } });
        Assert.Equal("1/4", Text("Com_PetSkill/Txt_Slot"));

        Host.Click("Com_PetHeadBtn_4/Tog_Head");
        Host.Click("Com_GostEquip");
        Assert.Equal("是否要卸下铁剑?", Text("Txt_Content"));
        Host.Click("Btn_Confirm");
        var unequip = Sent<Proto_CS_PetAction>();
        // For the equipped snake at index 3, the slot asks first and then sends an unequip with
        // BagIndex -1.
        Assert.Equal(("卸下装备", -1, 3), (unequip.Type, unequip.BagIndex, unequip.Index));
        Host.Click("Btn_ResetMutation");
        // With no potion in the bag, no request goes out and a tip shows instead.
        Assert.Equal("您的背包没有变异重置药水", LastTip);
        // Of these two items, the mutation request below uses the one at bag index 9.
        m_Client.Send(LSSPROTO.LSSPROTO_ITEM_LIST_FUNC, new Proto_SC_ItemList { KUid = "u1", Items = { new Proto_ItemData { Id = 2001, Index = 8 }, new Proto_ItemData { Id = 3001, Index = 9 } } });
        Host.Click("Btn_ResetMutation");
        var mutation = Sent<Proto_CS_PetMutation>(LSSPROTO.LSSPROTO_PET_Mutation_FUNC);
        Assert.Equal(("面板宠物变异", 3, 9, "u1"), (mutation.Type, mutation.Index, mutation.BagIndex, mutation.KUid));
        // The mutation reply's Info replaces the shown pet data, so MaxHp 999 reaches the Hp text.
        m_Client.Send(LSSPROTO.LSSPROTO_PET_Mutation_FUNC, new Proto_SC_PetMutation { KUid = "u1", Info = new Proto_PetInfo { MaxHp = 999 } });
        Assert.Equal("999", Text("Com_PetAttribute/Txt_Hp"));
    }

    [Fact]
    public void LockAsksForACodeFirstThenLocksAnUnlockedPetOrUnlocksThroughTheCode()
    {
        OpenMain();
        Host.Click("Btn_Security");
        // With the default LockFlag, the button opens the code panel for u1 with Type 1 and index
        // 0.
        Assert.Equal(("u1", 1, 0), (Panel<SecurityCodePanel>().Uid, Panel<SecurityCodePanel>().Type, Panel<SecurityCodePanel>().Index));
        Panel<SecurityCodePanel>().Close();
        // Once the player data has LockFlag 1, the same button sends a lock request for the wolf
        // instead of opening the panel.
        Proto_PlayerData u1 = U1;
        u1.LockFlag = 1;
        SendPlayers(u1, U2);
        Host.Click("Btn_Security");
        var locking = m_Client.Received<Proto_CS_Lock>(LSSPROTO.LSSPROTO_SECURITY_FUNC);
        Assert.Equal(("上锁宠物", 1, "u1"), (locking.Type, locking.Index, locking.KUid));
        Assert.Null(Panel<SecurityCodePanel>());
        Host.Click("Com_PetHeadBtn_4/Tog_Head");
        // The snake has LockStatus 1, so it shows the locked sprite and its button opens the code
        // panel with Type 0 and index 3.
        Assert.EndsWith("com_img_lock1.png", Host.Find("Btn_Security").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Host.Click("Btn_Security");
        Assert.Equal((0, 3), (Panel<SecurityCodePanel>().Type, Panel<SecurityCodePanel>().Index));
    }

    [Fact]
    public void RerollConfirmsLocksTheScreenWhileOpenAndKeepsTheResult()
    {
        OpenMain();
        Host.Click("Tog_Tab_4");
        Host.Click("Com_PetRefinement/Btn_Reset");
        var confirm = Panel<PetResetConfirmPanel>();
        Assert.Equal(("是否确定对【<color=#3AE84A>红狼</color>】进行洗档", "1"), (confirm.m_Txt_Name.text, confirm.m_Txt_Num.text));
        Assert.EndsWith("com_img_shenmi.png", confirm.m_Img_Icon.sprite.name);
        // Ticking the toggle sets ResetPetTipFlag, which lets later rerolls skip this dialog.
        Host.Click("Tog_Select");
        Host.Click("PetResetConfirmPanel/Btn_Confirm");
        Assert.True(PlayerDataHolder.ResetPetTipFlag);
        var reset = Sent<Proto_CS_PetReset>(LSSPROTO.LSSPROTO_PET_RESET_FUNC);
        Assert.Equal(("洗档", 1, 1), (reset.Type, reset.Index, reset.CostType));

        Proto_PetInfo result = Wolf;
        (result.Nowstrbase, result.ResetInfo.Luck) = (31, 1);
        m_Client.Send(LSSPROTO.LSSPROTO_PET_RESET_FUNC, new Proto_SC_PetReset { Type = "洗档", KUid = "u1", Info = result });
        // While a result is pending, closing, tab switching and pet switching are all locked.
        Assert.False(Interactable("Btn_Close") || Interactable("Btn_Background") || Interactable("Tog_Tab_1") || Interactable("Com_PetHeadBtn_4/Tog_Head"));
        // Fifteen frames let the result appear before its texts are read.
        Frames(15);
        Assert.Equal(("20 31 25 10 5", "1"), (Text("Com_PetRefinement/Obj_After/Txt_After"), Text("Com_PetRefinement/Txt_Luck")));
        // A pet list that still holds the old values leaves the screen locked and the save button
        // shown.
        SendPets("u1", Wolf, Snake);
        Assert.True(Active("Com_PetRefinement/Btn_Save") && !Interactable("Btn_Close"));
        // With the flag set, rerolling again sends the request at once and opens no dialog.
        Host.Click("Com_PetRefinement/Btn_Reset");
        Assert.Null(Panel<PetResetConfirmPanel>());
        Assert.Equal("洗档", Sent<Proto_CS_PetReset>(LSSPROTO.LSSPROTO_PET_RESET_FUNC).Type);
        Host.Click("Com_PetRefinement/Btn_Save");
        Assert.Equal("替换", Sent<Proto_CS_PetReset>(LSSPROTO.LSSPROTO_PET_RESET_FUNC).Type);
        // Saving sends the replace request but does not unlock the screen by itself.
        Assert.False(Interactable("Btn_Close"));
        // After the list with the result and the replace reply, the screen unlocks, the after row
        // hides, and the before row shows the new values.
        SendPets("u1", result, Snake);
        m_Client.Send(LSSPROTO.LSSPROTO_PET_RESET_FUNC, new Proto_SC_PetReset { Type = "替换", KUid = "u1" });
        Assert.True(Interactable("Btn_Close") && Interactable("Tog_Tab_1"));
        Assert.False(Active("Com_PetRefinement/Obj_After"));
        Assert.Equal("20 31 25 10 5", Text("Com_PetRefinement/Txt_Before"));
    }

    [Fact]
    public void SwitchingCharacterCancelsAnOpenRerollAndShowsTheOtherPetsAndMoney()
    {
        // Preset so that the reroll is sent without a dialog; it goes out with CostType 1.
        PlayerDataHolder.ResetPetTipFlag = true;
        OpenMain();
        Host.Click("Tog_Tab_4");
        Host.Click("Com_PetRefinement/Btn_Reset");
        Assert.Equal(1, Sent<Proto_CS_PetReset>(LSSPROTO.LSSPROTO_PET_RESET_FUNC).CostType);
        m_Client.Send(LSSPROTO.LSSPROTO_PET_RESET_FUNC, new Proto_SC_PetReset { Type = "洗档", KUid = "u1", Info = Wolf });
        // Switching to the second character while u1's result is pending sends a cancel for that
        // pet. The screen then redraws with u2's pet and gold.
        Host.Click("Com_Mulit/Player_1");
        var cancel = Sent<Proto_CS_PetReset>(LSSPROTO.LSSPROTO_PET_RESET_FUNC);
        Assert.Equal(("取消洗档", "u1", 1), (cancel.Type, cancel.KUid, cancel.Index));
        Assert.Equal(("黑熊", "5"), (Text("Com_PetRefinement/Txt_Name"), Text("Txt_Gold")));
        Assert.True(Interactable("Btn_Close"));
        Assert.False(Active("Com_PetRefinement/Obj_After"));
        Host.Click("Com_PetRefinement/Btn_Reset");
        var reset = Sent<Proto_CS_PetReset>(LSSPROTO.LSSPROTO_PET_RESET_FUNC);
        // u2's pet at index 0 rerolls with CostType 0.
        Assert.Equal((0, "u2", 0), (reset.CostType, reset.KUid, reset.Index));
    }

    private static bool Interactable(string path) => Host.Find(path).GetComponent<UnityEngine.UI.Selectable>().interactable;
}
