using UnityEngine;
using Xunit;

public class MenuTests : HostTest {
    [Fact]
    public void BootShowsTheLobbyWithMenuMusicAndAnInactiveCharacter() {
        Assert.Equal(GameManager.STEP.menu, GameManager.manager.step);
        Assert.True(Saw("[panel] Lobby"));
        Assert.True(Saw("[sound] M_MusicMenu PlaySound"));
        Assert.False(CharacterManager.manager.gameObject.activeSelf);
        Assert.Equal("Character", CharacterManager.manager.name);
    }
}
