using BasicTypes;
using UnityEngine;
using Xunit;

public class CheckerTests
{
	[Fact]
	public void PlayerNameAcceptedOrRejectedForItsReason()
	{
		Assert.Equal(NameValidity.Ok, PlayerNameChecker.Validate("Builder_42"));
		Assert.Equal(NameValidity.IsNull, PlayerNameChecker.Validate(""));
		Assert.Equal(NameValidity.TooShort, PlayerNameChecker.Validate("Al"));
		Assert.Equal(NameValidity.TooLong, PlayerNameChecker.Validate("AVeryLongPlayerName"));
		Assert.Equal(NameValidity.ContainsIllegalChars, PlayerNameChecker.Validate("Bad Name!"));
		Assert.Equal("Username is too short!", PlayerNameChecker.GetErrorMessage(NameValidity.TooShort));
	}

	[Fact]
	public void PasswordAcceptedOrRejectedForItsReason()
	{
		Assert.Equal(NameValidity.Ok, PasswordChecker.Validate("s3cret!Pass"));
		Assert.Equal(NameValidity.IsNull, PasswordChecker.Validate(string.Empty));
		Assert.Equal(NameValidity.TooShort, PasswordChecker.Validate("abc"));
		Assert.Equal(NameValidity.TooLong, PasswordChecker.Validate(new string('x', 33)));
		Assert.Equal(NameValidity.ContainsIllegalChars, PasswordChecker.Validate("with space"));
		Assert.NotEqual(string.Empty, PasswordChecker.GetErrorMessage(NameValidity.ContainsIllegalChars));
	}

	[Fact]
	public void EmailAcceptedOrRejected()
	{
		Assert.True(EmailChecker.IsValidEmail("player@example.com"));
		Assert.False(EmailChecker.IsValidEmail(""));
		Assert.False(EmailChecker.IsValidEmail("player.example.com"));
		Assert.False(EmailChecker.IsValidEmail("player@example"));
		Assert.False(EmailChecker.IsValidEmail("pla yer@example.com"));
	}

	[Fact]
	public void WorldNameAcceptedOrRejectedForItsReason()
	{
		Assert.Equal(NameValidity.Ok, WorldNameChecker.Validate("MY_WORLD-2"));
		Assert.Equal(NameValidity.IsNull, WorldNameChecker.Validate(""));
		Assert.Equal(NameValidity.TooLong, WorldNameChecker.Validate(new string('A', WorldNameChecker.maxWorldNameLength + 1)));
		Assert.Equal(NameValidity.ContainsIllegalChars, WorldNameChecker.Validate("MY WORLD"));
	}

	[Fact]
	public void ProfanityCsvCensorsChatAndRefusesNames()
	{
		oCsvParser.ParseOCSV(CSVType.ProfanityFilter,
			"#,BadWord,Substitute,UseSubstitute\n" +
			"DEFAULT,,kitten,YES\n" +
			",darn,,\n" +
			",heck,,NO\n");

		Assert.Equal("what a kitten day", ProfanityFilter.Censor("what a DARN day"));
		Assert.Equal("oh **** no", ProfanityFilter.Censor("oh heck no"));
		Assert.Equal("darnation", ProfanityFilter.Censor("darnation"));
		Assert.False(ProfanityFilter.Validate("DARNWORLD"));
		Assert.True(ProfanityFilter.Validate("NICEWORLD"));
	}

	[Fact]
	public void MapPointToWorldPositionAndBack()
	{
		WorldController worldController = new GameObject("WorldController").AddComponent<WorldController>();
		Vector2i mapPoint = new Vector2i(37, 12);

		Vector3 blockPosition = worldController.ConvertMapPointToWorldPoint(mapPoint);
		Assert.Equal(37 * ConfigData.tileSizeX, blockPosition.x, 4);
		Assert.Equal(12 * ConfigData.tileSizeY, blockPosition.y, 4);
		Assert.Equal(mapPoint, PositionConversions.ConvertWorldPointToMapPoint(blockPosition.x, blockPosition.y));
		Assert.Equal(mapPoint, worldController.ConvertWorldPointToMapPoint(blockPosition));

		Vector3 feet = worldController.ConvertPlayerMapPointToWorldPoint(mapPoint);
		Assert.Equal(mapPoint, PositionConversions.ConvertPlayersWorldPointToMapPoint(feet.x, feet.y));
		Assert.Equal(mapPoint, PositionConversions.ConvertPlayersWorldPointToMapPointFromFeet(feet.x, feet.y));
		float accurateX, accurateY;
		PositionConversions.ConvertPlayersWorldPointToAccurateMapPointFromFeet(feet.x, feet.y, out accurateX, out accurateY);
		Assert.Equal(37f, accurateX, 4);
		Assert.Equal(12f, accurateY, 4);
	}
}
