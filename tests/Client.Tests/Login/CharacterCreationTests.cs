/*
 * Checks the character creation panel. Each test reaches it by picking group 1, server 1 and the
 * first slot; the harness has no accounts, so that slot is the create slot. Confirm checks the
 * name and the point spending, then sends a request built from the choices held on LoginManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ClientHarness;

public class CharacterCreationTests : IDisposable
{
    private readonly ClientHarness m_Client = new ClientHarness(accounts: "[]");

    public CharacterCreationTests()
    {
        Host.Click("Btn_Select");
        Host.Click("Tog_Menu1");
        Host.Click("Com_Server1/Btn_Server");
        Host.Click("Btn_EnteyGame");
        Host.Click("Com_Role1/Btn_Role");
    }

    public void Dispose() => m_Client.Dispose();

    private static LoginManager Login => Manager<LoginManager>.Instance;
    private static float Value(string slider) => Host.Find(slider).GetComponent<Slider>().value;

    /// <summary>
    /// Spends all 30 stat points (10 + 10 + 5 + 5) and all 10 element points (6 earth + 4 water),
    /// so the unassigned count reads "0".
    /// </summary>
    private static void Spend()
    {
        Host.SetSlider("USld_HP", 10);
        Host.SetSlider("USld_Attack", 10);
        Host.SetSlider("USld_Defence", 5);
        Host.SetSlider("USld_Speed", 5);
        Host.SetSlider("USld_Earth", 6);
        Host.SetSlider("USld_Water", 4);
    }

    [Fact]
    public void AValidConfirmSendsTheCreationWithTheChoices()
    {
        // The default portrait and each chosen one start at that portrait's minimum image id plus
        // 2.
        Assert.Equal(CharacterAndRidePetsPortraitData.MinCharacterImage[0] + 2, Login.CurrentAnimationId);
        Host.Click("Com_PlayerHead3/button");
        uint chosen = CharacterAndRidePetsPortraitData.MinCharacterImage[2] + 2;
        Assert.Equal(chosen, Login.CurrentAnimationId);
        Host.Click("Btn_Name");
        Assert.Equal(3, Login.CharacterName.Length);
        Assert.Equal(Login.CharacterName, Host.Find("ITxt_Name").GetComponent<TMPro.TMP_InputField>().text);
        Spend();
        Assert.Equal("0", Text("Txt_Attr"));
        Host.Click("Btn_Confirm");
        var create = m_Client.Received<Proto_CS_CreateCharacter>(LSSPROTO.LSSPROTO_CREATE_CHARACTER_FUNC);
        Assert.Equal((chosen, 10, 10, 5, 5, 0, 6, 4, 0, 0), (create.AnimationId, create.Hp, create.Attack, create.Defence, create.Speed, create.Magic, create.Earth, create.Water, create.Fire, create.Wind));
        Assert.Equal(Login.CharacterName, create.Name);
        Assert.Contains(217, Singleton<AudioUtil>.Instance.PlayedSE);
        // A zero result closes the panel and resets the stored points.
        m_Client.Send(LSSPROTO.LSSPROTO_CREATE_CHARACTER_FUNC, new Proto_SC_CreateCharacter { Result = 0 });
        Assert.Null(Panel<CharacterCreationPanel>());
        Assert.Equal(0, Login.HpPoint);
    }

    [Theory]
    [InlineData("", "没有输入名字！")]
    [InlineData("a b", "名字里面不可以有空白！")]
    [InlineData("ab", "请将状态的点数分配完毕！")]
    public void AnInvalidConfirmGivesItsTipAndSendsNothing(string name, string tip)
    {
        // An empty name, a name with a space, and a valid name with no points spent each give
        // their tip and the error sound. No request reaches the server within 5 frames.
        Host.Type("ITxt_Name", name);
        Host.Click("Btn_Confirm");
        Assert.Equal(tip, LastTip);
        Assert.Equal(220, Singleton<AudioUtil>.Instance.PlayedSE[^1]);
        Frames(5);
        Assert.Null(m_Client.Server.WaitFor((int)LSSPROTO.LSSPROTO_CREATE_CHARACTER_FUNC, 1));
    }

    [Fact]
    public void StatSlidersAreCappedAtThirtyInAll()
    {
        // 25 HP leaves 5 of 30, so 25 attack is cut back to 5 on both the slider and the stored
        // value.
        Host.SetSlider("USld_HP", 25);
        Host.SetSlider("USld_Attack", 25);
        Assert.Equal(5, Value("USld_Attack"));
        Assert.Equal(5, Login.AttackPoint);
        Assert.Equal("0", Text("Txt_Attr"));
    }

    [Fact]
    public void ElementsExcludeTheirOppositeAndCapTheirNeighbours()
    {
        // Fire stays at 0 while earth, its opposite, holds points. 5 water on top of 7 earth would
        // make 12 of the 10 element points, so earth is cut to 5.
        Host.SetSlider("USld_Earth", 7);
        Host.SetSlider("USld_Fire", 3);
        Assert.Equal(0, Value("USld_Fire"));
        Host.SetSlider("USld_Water", 5);
        Assert.Equal(5, Value("USld_Earth"));
        Assert.Equal((5, 5), (Login.EarthPoint, Login.WaterPoint));
    }

    [Fact]
    public void ColourStepsBySixAndWrapsAndMovesCycle()
    {
        uint baseId = Login.CurrentAnimationId;
        // Colour adds 6 per step and wraps after the fourth step, so base + 18 is the last colour.
        // Arms moves the model sprite to base − 2 and then to base − 1.
        for (int i = 0; i < 3; i++) Host.Click("Btn_Colour");
        Assert.Equal(baseId + 18, Login.CurrentAnimationId);
        Host.Click("Btn_Colour");
        Assert.Equal(baseId, Login.CurrentAnimationId);
        Host.Click("Btn_Arms");
        Assert.Equal("assets/res/character/" + (baseId - 2) + ".png", Host.Find("Img_Model").GetComponent<Image>().sprite.name);
        Host.Click("Btn_Arms");
        Assert.Equal("assets/res/character/" + (baseId - 1) + ".png", Host.Find("Img_Model").GetComponent<Image>().sprite.name);
    }
}
