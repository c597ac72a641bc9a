/*
 * Checks that the end cutscene is still playing after 1400 frames and has returned to the title
 * scene 200 frames later.
 */
using UnityEngine;
using Xunit;

public class EndCutsceneTest : World
{
	[Fact]
	public void TheEndMoviePlaysThenReturnsToTheTitle()
	{
		Engine.LoadScene("end_cutscene");
		Type("wait 1400");
		Assert.Equal("end_cutscene", Engine.sceneName);
		Type("wait 200");
		Assert.Equal("startup", Engine.sceneName);
	}
}
