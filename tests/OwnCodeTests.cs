// The game's own missing pieces: the configs through CarScript and ScoreData, Social against the server stand-in, the root check.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using Xunit;
using Social = NorriLix.Social;

public class OwnCodeTests
{
	/// <summary>
	/// These are fixed ids. Logins and rankings are checked against rows saved under them.
	/// </summary>
	const string A = "100001234567890", B = "100045678901234", C = "100078901234567", D = "100090123456789";

	static CarScript MakeCar(string id)
	{
		Engine.Reset();
		// The gameplay controller is added, disabled, before the car, so
		// HostGamePlayController.Instance exists for the later isEndGame check.
		new GameObject("Game").AddComponent<HostGamePlayController>().enabled = false;
		GameObject obj = new GameObject(id);
		obj.AddComponent<RCCCarControllerV2>();
		obj.AddComponent<ScoreData>();
		CarScript car = obj.AddComponent<CarScript>();
		car.id = id;
		// One small step runs the components' start-up, so the car's config for its id is applied
		// before MakeCar returns.
		Engine.Step(0.01f);
		return car;
	}

	[Fact]
	public void CarStartsWithTheStatsOfItsId()
	{
		RCCCarControllerV2 ctrl = MakeCar("car02").carCtrl;
		Assert.Equal((85f, 35000f, 20f, 50000f, false), (ctrl.maxspeed, ctrl.engineTorque, ctrl.highspeedsteerAngle, ctrl.brake, ctrl.canControl));
	}

	[Fact]
	public void ScoreCountsItemsCrashesAndSpeedBands()
	{
		CarScript car = MakeCar("car01");
		ScoreData score = car.score;
		score.SetScoreItem();
		// Bands 20-50:1, 50-80:2, 80-100:3, bounds inclusive: 10->0, 20->1, 50->3, 65->2, 100->3, 101->0.
		foreach (float speed in new[] { 10f, 20f, 50f, 65f, 100f, 101f })
			score.SetVelocityScore(speed);
		// The item gives 10. The speeds give 0+1+3+2+3+0 = 9.
		Assert.Equal((10, 9), (score.itemScore, score.velocityScore));

		// A crash moves the running total 10+9 = 19 into crashScore and sets currentScore to 0.
		score.SetScoreCrash();
		Assert.Equal((19, 0), (score.crashScore, score.currentScore));
		// A crash straight after the last one is not counted: the new item's 10 stays in
		// currentScore and crashScore stays at 19.
		score.SetScoreItem();
		score.SetScoreCrash();
		Assert.Equal((19, 10), (score.crashScore, score.currentScore));
		Engine.Run(3.1f);
		// After more than 3 s a crash counts again: 19+10 = 29, and currentScore goes back to 0.
		score.SetScoreCrash();
		Assert.Equal((29, 0), (score.crashScore, score.currentScore));

		// An AI-driven car earns no speed score. After isEndGame, items, speeds and crashes change
		// nothing, so the values stay at 20, 9 and 29.
		car.isAIControl = true;
		score.SetVelocityScore(65f);
		car.isAIControl = false;
		HostGamePlayController.Instance.isEndGame = true;
		Engine.Run(3.1f);
		score.SetScoreItem();
		score.SetVelocityScore(65f);
		score.SetScoreCrash();
		Assert.Equal((20, 9, 29), (score.itemScore, score.velocityScore, score.crashScore));
	}

	/// <summary>
	/// FB_USER is left set afterwards; callers that need it back restore it themselves.
	/// </summary>
	static bool? LoginAs(string user)
	{
		Environment.SetEnvironmentVariable("FB_USER", user);
		bool? result = null;
		Social.Login(ok => result = ok);
		TestGame.RunUntil(() => result.HasValue);
		return result;
	}

	[Fact]
	public async Task LoginNeedsAKnownUserAndKeepsOneUserInfoRow()
	{
		_ = TestServer.Shared;
		Engine.Reset();
		string saved = Environment.GetEnvironmentVariable("FB_USER");
		try
		{
			// Logging out first means an earlier login cannot leave UserID set.
			Social.Logout();
			// A missing user and an unknown one both fail and leave UserID null.
			Assert.False(LoginAs(null));
			Assert.False(LoginAs("999"));
			Assert.Null(Social.UserID);
			Assert.True(LoginAs(C));
			// Logging in twice as the same user must still leave a single UserInfo row, which
			// Assert.Single checks below.
			Assert.True(LoginAs(C));
			Assert.Equal((C, "Chai"), (Social.UserID, Social.FirstName));
			Assert.Contains(C + "/picture", Social.pictureUrl);
			List<ParseObject> rows = (await ParseObject.GetQuery("UserInfo").WhereEqualTo("network", "Facebook").WhereEqualTo("uid", C).FindAsync()).ToList();
			Assert.Single(rows);
			Assert.Equal("Wongdee", rows[0].Get<string>("last_name"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("FB_USER", saved);
		}
	}

	/// <summary>
	/// Hands call a callback that sets done, then steps the game until it fires.
	/// </summary>
	static void Await(Action<Social.SocialCallback> call)
	{
		bool done = false;
		call(() => done = true);
		TestGame.RunUntil(() => done);
	}

	static bool? Post()
	{
		bool? result = null;
		Social.PostScore(42, ok => result = ok);
		TestGame.RunUntil(() => result.HasValue);
		return result;
	}

	[Fact]
	public async Task RankingsGoHighestFirstFriendsKeepToFriendsAndPostsNeedAUser()
	{
		_ = TestServer.Shared;
		Engine.Reset();
		// Four scores with known values. first_name is "P" plus the score, so a row can be
		// recognised by its name.
		foreach (KeyValuePair<string, int> entry in new Dictionary<string, int> { { A, 30 }, { B, 50 }, { C, 10 }, { D, 90 } })
		{
			ParseObject row = new ParseObject("Score");
			row["network"] = "Facebook";
			row["uid"] = entry.Key;
			row["first_name"] = "P" + entry.Value;
			row["score"] = entry.Value;
			await row.SaveAsync();
		}
		string saved = Environment.GetEnvironmentVariable("FB_USER");
		// FB_USER is put back right away because only the login reads it.
		Assert.True(LoginAs(A));
		Environment.SetEnvironmentVariable("FB_USER", saved);

		Await(done => Social.GetTopWorld(100, done));
		Await(done => Social.GetTopFriend(100, done));
		// Each list is compared with its own scores sorted descending, so both must already be
		// highest first.
		foreach (List<NorriLix.UserInfo> list in new[] { Social.TopWorlds, Social.TopFriends })
			Assert.Equal(list.Select(u => u.score).OrderByDescending(s => s), list.Select(u => u.score));
		Assert.Contains(Social.TopWorlds, u => u.id == D && u.score == 90 && u.firstName == "P90");
		// D has the top score but is not among the friends. A itself is in the friend list with B
		// and C.
		Assert.Equal(new[] { A, B, C }, Social.TopFriends.Select(u => u.id).Distinct().OrderBy(id => id));
		TestGame.RunUntil(() => Social.TopFriends.All(u => u.picture != null));
		Await(done => Social.GetTopWorld(2, done));
		Assert.Equal(2, Social.TopWorlds.Count);

		// Posting works while logged in and fails after Logout clears UserID.
		Assert.True(Post());
		Social.Logout();
		Assert.Null(Social.UserID);
		Assert.False(Post());
	}

	[Fact]
	public void RootCheckFindsNoSuOnThisMachine()
	{
		Assert.False(th.co.dralano.norrilix.RootUtil.isDeviceRooted());
	}
}
