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
        Assert.Equal(("宠物属性", "红狼", "100", "60", "龙"), (Text("Txt_Title"), Text("Txt_PetName"), Text("Txt_Rate"), Text("Txt_Loyalty"), Text("Com_Race/Txt_Race")));
        Assert.Equal(("3", "6", "战 斗", "300"), (Text("Com_AttributeLand/Txt_Value"), Text("Com_AttributeFire/Txt_Value"), Text("Btn_More/Text"), Text("Com_PetAttribute/Txt_Hp")));
        Assert.False(Active("Com_AttributeWater") || Active("Com_PetHeadBtn_1/Img_Head") || Active("Btn_LeftMore"));
        Assert.True(Active("Com_PetHeadBtn_2/Obj_Red") && Active("Btn_Bp/dot") && Active("Com_PetAttribute"));
        Assert.Equal(("未配置", "-9", "assets/res/character/0.png"), (Text("Com_GostEquip/Txt_Name"), Text("Com_PetAttrStatus/Txt_Value"), Host.Find("Com_PetAnimator/Img_Model").GetComponent<UnityEngine.UI.Image>().sprite.name));

        Host.Click("Com_PetHeadBtn_4/Tog_Head");
        Assert.Equal(("小青", "250", "铁剑"), (Text("Txt_PetName"), Text("Txt_Rate"), Text("Com_GostEquip/Txt_Name")));
        Assert.True(Active("Btn_LeftMore") && Host.Find("Btn_Bp").transform.parent.name == "Obj_LeftMore");
        Host.Click("Tog_Tab_2");
        Assert.Equal(("宠物档值", "90/99", "30/32"), (Text("Txt_Title"), Text("Com_PetAttributeBar/Txt_Total"), Text("Com_Atk/Txt_Value")));
        Assert.False(Active("Com_PetAttribute"));
        Host.Click("Tog_Tab_3");
        Assert.Equal(("宠物技能", "2/4", "防御"), (Text("Txt_Title"), Text("Com_PetSkill/Txt_Slot"), Text("Com_PetSkill/Com_Skill2/Txt_Name")));
        Assert.False(Active("Com_PetSkill/Com_Skill3"));
        Host.Click("Com_PetSkill/Com_Skill1/Btn_Skill");
        Assert.Equal("普通攻击", Text("Txt_Memo"));
        Host.Click("Tog_Tab_4");
        Assert.Equal(("宠物洗档", "小青", "20 30 25 10 5"), (Text("Txt_Title"), Text("Com_PetRefinement/Txt_Name"), Text("Com_PetRefinement/Txt_Before")));
        Assert.False(Active("Obj_Basic"));
        Host.Click("Tog_Tab_5");
        Assert.Equal(("宠物图鉴", "u1"), (Text("Txt_Title"), Sent<Proto_CS_PetBook>(LSSPROTO.LSSPROTO_PET_BOOK_FUNC).KUid));
        m_Client.Send(LSSPROTO.LSSPROTO_PET_BOOK_FUNC, new Proto_SC_PetBook { KUid = "u1", Pets = { new Proto_PetBond_Pet { Have = true }, new Proto_PetBond_Pet() } });
        Assert.Equal("1/2", Text("Com_PetBook/Txt_Count"));
        Assert.False(Active("Obj_Show") || Active("Obj_Hide"));
        Host.Click("Tog_Tab_1");
        Assert.False(Active("Com_PetBook"));
        Assert.Equal("小青", Text("Txt_PetName"));
        Host.Click("Btn_Close");
        Assert.Null(Panel<PetMainPanel>());
    }
}
