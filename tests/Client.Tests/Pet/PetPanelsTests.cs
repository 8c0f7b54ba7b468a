/*
 * Tests the smaller pet panels one at a time: the pet card, the pet picker, the rarity tip, the
 * reroll odds table, the reroll confirm dialog and the bond card. Each test opens a panel through
 * UIManager or PetManager with data built from the fixture's pets. It then reads the panel's
 * fields or texts and clicks through it. Card builds the card's data at position (30, 40), with an
 * optional click type and hide callback. Calling ShowPetInfo on an open card refills it in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ClientHarness;

public class PetPanelsTests : PetFixture
{
    private static PetInfoData Card(Proto_PetInfo info, PET_INFO_CLICK_TYPE type = PET_INFO_CLICK_TYPE.NONE, System.Action hide = null) =>
        new PetInfoData { info = info, anchoredPosition = new Vector2(30, 40), type = type, _hidecallback = hide };

    [Fact]
    public void TheCardIsPlacedFilledRefilledAndClosesEightFramesAfterAnOutsidePress()
    {
        Proto_PetInfo snake = Snake;
        (snake.Headid, snake.Injury, snake.Atk, snake.BpAtk, snake.Def) = (9, 2, 12345, 4, 800);
        int hidden = 0;
        UIManager.GetUIPanel<PetInfoPanel>().Open(Card(snake, hide: () => hidden++));
        PetInfoPanel card = Panel<PetInfoPanel>();
        Assert.Equal((new Vector2(30, 40), new Vector2(0.5f, 0.5f)), (card.m_Obj_Main.GetComponent<RectTransform>().anchoredPosition, card.m_Obj_Main.GetComponent<RectTransform>().anchorMin));
        Assert.Equal(("草蛇", "250", "龙", "123<color=#0CB008>(+4)</color>", "8", "4", "90/99"), (card.m_Txt_Name.text, card.m_Txt_Power.text, card.m_Txt_Type.text, card.m_Txt_Atk.text, card.m_Txt_Def.text, card.m_Txt_MaxSkill.text, card.m_Txt_TotalGears.text));
        Assert.EndsWith("icon_health03.png", card.m_Img_Health.sprite.name);
        Assert.EndsWith("img_cwpz7.png", card.m_Img_Back.sprite.name);
        // The card opens on the file-value part, with the base and bottom parts hidden.
        Assert.True(card.m_Obj_FileValue.activeSelf && !card.m_Obj_Base.activeSelf && !card.m_Obj_Bottom.activeSelf);
        // Nowvitalbase 20 over Maxvitalbase 24 gives 20/24.
        Assert.Equal(("防御", "20/24", 0.75f), (card.m_Com_Skill2.m_Txt_Name.text, card.m_Com_Vital.m_Txt_Value.text, card.m_Com_Vital.m_Img_Max.fillAmount));
        Host.Click("Tog_Tab2");
        Assert.True(card.m_Obj_Advanced.activeSelf && !card.m_Obj_BaseInfo.activeSelf && !card.m_Obj_FileValue.activeSelf);
        Host.Click("PetInfoPanel/Com_Skill2");
        Host.Click("PetInfoPanel/Com_Skill1");
        Assert.True(card.m_Com_Skill1.m_Obj_Select.activeSelf && !card.m_Com_Skill2.m_Obj_Select.activeSelf);
        Assert.Equal("攻击", Text("SkillTipPanel/Txt_Name"));

        // A press outside starts the close. Refilling the card with the wolf three frames later
        // cancels it, so ten more frames leave the card open and the hide callback unused.
        Host.MouseDown(0, new Vector3(900, 900));
        Frames(3);
        Manager<PetManager>.Instance.ShowPetInfo(Card(Wolf, hide: () => hidden++));
        Frames(10);
        Assert.Equal(("红狼", 0), (card.m_Txt_Name.text, hidden));
        // A second outside press closes the card after eight frames: it is still there on the
        // eighth and gone on the ninth, having called hide once.
        Host.MouseDown(0, new Vector3(900, 900));
        Frames(8);
        Assert.NotNull(Panel<PetInfoPanel>());
        Frames(1);
        Assert.Equal((null, 1), (Panel<PetInfoPanel>(), hidden));
    }

    [Fact]
    public void TwoElementsShowAsRawSlidersAndMoreAsTenths()
    {
        UIManager.GetUIPanel<PetInfoPanel>().Open(Card(Wolf));
        PetInfoPanel card = Panel<PetInfoPanel>();
        // Two elements show as raw slider values (35 and 65), and the water slider is hidden.
        Assert.True(card.m_Obj_Element.activeSelf && !card.m_Obj_ElementT.activeSelf && !card.m_Com_Water.collector.gameObject.activeSelf);
        Assert.Equal((35f, 65f), (card.m_Com_Earth.m_USld_Element.value, card.m_Com_Fire.m_USld_Element.value));
        Proto_PetInfo three = Wolf;
        three.Water = 9;
        // Adding water 9 gives three elements, which switch to tenths: 35 becomes 3, 9 becomes 0
        // and 65 becomes 6.
        Manager<PetManager>.Instance.ShowPetInfo(Card(three, PET_INFO_CLICK_TYPE.TAKEOUT));
        Assert.True(!card.m_Obj_Element.activeSelf && card.m_Obj_ElementT.activeSelf && !card.m_Com_AttributeWind.collector.gameObject.activeSelf);
        Assert.Equal(("3", "0", "6"), (card.m_Com_AttributeLand.m_Txt_Value.text, card.m_Com_AttributeWater.m_Txt_Value.text, card.m_Com_AttributeFire.m_Txt_Value.text));
        Assert.False(card.m_Btn_Deposit.gameObject.activeSelf);
        (PET_INFO_CLICK_TYPE, int) clicked = default;
        PetInfoData data = Card(Snake, PET_INFO_CLICK_TYPE.PUTIN);
        // For PUTIN, the deposit button calls back with the click type and the pet's index (3 for
        // the snake), then closes the card.
        data._callback = (type, index) => clicked = (type, index);
        Manager<PetManager>.Instance.ShowPetInfo(data);
        Host.Click("Btn_Deposit");
        Assert.Equal((PET_INFO_CLICK_TYPE.PUTIN, 3), clicked);
        Assert.Null(Panel<PetInfoPanel>());
    }

    [Fact]
    public void ThePickerNeedsAChoiceAndCallsBackWithTheChosenPet()
    {
        int chosen = -1;
        UIManager.GetUIPanel<PetSelectPanel>().Open("u9", i => chosen = i);
        // u9 has no pets, so the empty state shows and submitting only raises a tip.
        Assert.True(Active("Obj_Hide") && !Active("URollv_Pet"));
        Host.Click("Btn_Submit");
        Assert.Equal("您尚未选中宠物", LastTip);
        Panel<PetSelectPanel>().Close();
        UIManager.GetUIPanel<PetSelectPanel>().Open("u1", i => chosen = i);
        Assert.Equal(("红狼", "小青"), (Text("Com_PetListTog2/Txt_Name"), Text("Com_PetListTog4/Txt_Name")));
        // Slot 0 is empty, so its toggle cannot be picked.
        Assert.False(Host.Find("Com_PetListTog1/Tog_Pet").GetComponent<Toggle>().interactable);
        Host.Click("Com_PetListTog4/Tog_Pet");
        Host.Click("Btn_Submit");
        Assert.Equal((3, null), (chosen, Panel<PetSelectPanel>()));
    }

    [Theory]
    [InlineData("u1", new[] { 3 }, false, "Com_PetListTog4", 3)]
    [InlineData("u1", new int[0], true, "Com_PetListTog2", 1)]
    [InlineData("u1", null, true, "Com_PetListTog2", 1)]
    [InlineData("u2", new int[0], false, null, -1)]
    public void ThePickerShowsOnlyListedOrUnlockedPetsAndPreselectsAShownOne(string uid, int[] shown, bool unlocked, string visible, int submitted)
    {
        int chosen = -1;
        UIManager.GetUIPanel<PetSelectPanel>().Open(uid, i => chosen = i, shown == null ? null : new List<int>(shown), unlocked);
        for (int i = 1; i <= 5; i++) Assert.Equal("Com_PetListTog" + i == visible, Active("Com_PetListTog" + i));
        Host.Click("Btn_Submit");
        Assert.Equal(submitted, chosen);
    }

    [Fact]
    public void TheRarityTipIsClampedAndClosesOnClick()
    {
        // 1250 shows as 12% and 99 as 0%, and the given position is moved before use.
        UIManager.GetUIPanel<PetRarePanel>().Open(1250, 99, new Vector3(-2990, -5));
        PetRarePanel tip = Panel<PetRarePanel>();
        Assert.Equal(("伤害加成增加   12%", "受到伤害减少   0%"), (tip.m_Txt_RareAttack.text, tip.m_Txt_RareDefense.text));
        Assert.Equal(new Vector3(-2994.76f, -3), tip.m_Tran_RareBg.position);
        Host.Click("Obj_Rare");
        Assert.Null(Panel<PetRarePanel>());
    }

    [Theory]
    [InlineData(0, "0|0|1|2", "0.100%|0.100%|0.200%|0.400%", "1/1000|1/1000|1/500|1/250", "87.900%", "7")]
    [InlineData(1, "0|1|2|/", "0.100%|0.200%|0.400%|/", "1/1000|1/500|1/250|/", "84.800%", "27")]
    [InlineData(2, "0|2|/|/", "0.100%|0.400%|/|/", "1/1000|1/250|/|/", "79.600%", "已满")]
    public void TheOddsTableShowsBaseCurrentAndTheNextTwoLuckLevels(int luck, string luckRow, string fullRow, string ratioRow, string level3Now, string residue)
    {
        Proto_PetInfo pet = Wolf;
        pet.ResetInfo.Luck = luck;
        UIManager.GetUIPanel<PetRefrineNoticePanel>().Open(pet);
        PetRefrineNoticePanel p = Panel<PetRefrineNoticePanel>();
        // Joins four texts with | so each table row is compared as one string.
        string Row(params TMPro.TextMeshProUGUI[] t) => string.Join("|", System.Array.ConvertAll(t, x => x.text));
        Assert.Equal((luckRow, fullRow, ratioRow), (Row(p.m_Txt_LuckCatch, p.m_Txt_LuckNow, p.m_Txt_LuckNext, p.m_Txt_LuckNextNext),
            Row(p.m_Txt_FullCatch, p.m_Txt_FullNow, p.m_Txt_FullNext, p.m_Txt_FullNextNext), Row(p.m_Txt_FullRatioCatch, p.m_Txt_FullRatioNow, p.m_Txt_FullRatioNext, p.m_Txt_FullRatioNextNext)));
        Assert.Equal((level3Now, residue), (p.m_Txt_Level3Now.text, p.m_Txt_ResidueNow.text));
        Assert.True(p.m_Obj_Refining.activeSelf && !p.m_Obj_Probability.activeSelf);
        Host.Click("Tog_Select2");
        // The second toggle switches from the reroll part to the probability part.
        Assert.True(!p.m_Obj_Refining.activeSelf && p.m_Obj_Probability.activeSelf);
        Host.Click("Btn_NoticeBg");
        Assert.Null(Panel<PetRefrineNoticePanel>());
    }

    [Fact]
    public void TheResetConfirmCallsBackOnlyOnConfirm()
    {
        int confirmed = 0;
        // Cost type 0 shows its own icon. Cancel and the background both close the dialog without
        // calling back.
        UIManager.GetUIPanel<PetResetConfirmPanel>().Open("甲", 50, () => confirmed++, 0);
        Assert.Equal("50", Panel<PetResetConfirmPanel>().m_Txt_Num.text);
        Assert.EndsWith("icon_shuzuan.png", Panel<PetResetConfirmPanel>().m_Img_Icon.sprite.name);
        Host.Click("Btn_Cancel");
        UIManager.GetUIPanel<PetResetConfirmPanel>().Open("甲", 50, () => confirmed++, 0);
        Host.Click("Btn_Bg");
        UIManager.GetUIPanel<PetResetConfirmPanel>().Open("甲", 50, () => confirmed++, 0);
        Host.Click("Btn_Confirm");
        // Of the three openings, only the confirmed one called back. The tip flag stays false
        // because the toggle was never ticked.
        Assert.Equal((1, false, null), (confirmed, PlayerDataHolder.ResetPetTipFlag, Panel<PetResetConfirmPanel>()));
    }

    [Fact]
    public void TheBondCardShowsRarityModelNameAndMaskAndReportsItsDetails()
    {
        var card = new Com_SolderPetTemplate();
        // The card is filled from a newly instantiated prefab and from config rows 1 and 2.
        card.InitGeneralObjects(Object.Instantiate(Resources.Load<GameObject>(Com_SolderPetTemplate.RESPATH)));
        var rows = Manager<cfg.ConfigManager>.Instance.GetTbEnemyCommBaseConfig();
        (List<int> attrs, List<int> bonds, int id, cfg.Pet.EnemyCommBaseConfig row, bool have) got = default;
        card.SetData(new Proto_PetBond_Pet { PetId = 7, AttrIds = { 1, 2 }, BondIds = { 5 } }, rows.GetOrDefault(1), (a, b, i, r, h) => got = (a, b, i, r, h));
        // With Have false, the mask covers pet id 7's model, and the name comes from the config
        // row.
        Assert.Equal(("红狼", true, "assets/res/character/100101.png"), (card.m_Txt_Name.text, card.m_Img_Mask.gameObject.activeSelf, card.m_Com_PetAnimator.m_Img_Model.sprite.name));
        Assert.EndsWith("img_pinzi02.png", card.m_Img_Bg.sprite.name);
        Host.Click("Btn_Click");
        // Btn_Click reports the attribute and bond ids, the pet id, the config row and the Have
        // flag.
        Assert.Equal(("1,2", "5", 7, "红狼", false), (string.Join(",", got.attrs), string.Join(",", got.bonds), got.id, got.row.ETNAME, got.have));
        // Setting the card again accepts a null callback; Have true hides the mask and changes the
        // background.
        card.SetData(new Proto_PetBond_Pet { Have = true }, rows.GetOrDefault(2), null);
        Assert.False(card.m_Img_Mask.gameObject.activeSelf);
        Assert.EndsWith("img_pinzi03.png", card.m_Img_Bg.sprite.name);
        // Destroys the instance and clears the card's references so nothing stays in the scene
        // after the test.
        Object.Destroy(card.collector.gameObject);
        card.ClearGeneralObjects();
    }
}
