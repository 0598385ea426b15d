/*
 * Creates the player and playee controllers by reflection through their non-public constructors.
 * It checks which kind of player each request gives, and that an object of no open document or an
 * unknown record gets CNullPlayee.
 */
using System;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
	/// <summary>
	/// S_iaf_NGEBase's player and playee controllers: the custom info of a document picks the player,
	/// and what cannot be played gets the null playee.
	/// </summary>
	public class PlayerControllerTests
	{
		[Fact]
		public void ADvdProjectGetsTheDvdPlayerAndAPlayerOfTheSameKindIsReused()
		{
			// Passing true to CreateInstance allows the non-public constructor to be used.
			IPlayerController controller = (IPlayerController)Activator.CreateInstance(typeof(NGID).Assembly.GetType("CPlayerController", true), true);

			IPlayer dvd = controller.CreatePlayer(IntPtr.Zero, new CustomPlayerInfo(PlayerType.DVD), null, null);
			Assert.IsAssignableFrom<IDVDPlayer>(dvd);

			// With null info, the DVD player given as the existing player is not reused; a new
			// player comes back that is not a DVD player.
			IPlayer timeline = controller.CreatePlayer(IntPtr.Zero, null, dvd, new CustomPlayerInfo(PlayerType.DVD));
			Assert.NotSame(dvd, timeline);
			Assert.False(timeline is IDVDPlayer);
			// A request with no info and the timeline player passed in returns that same player.
			Assert.Same(timeline, controller.CreatePlayer(IntPtr.Zero, null, timeline, null));
			Assert.Equal("CNGRTSourcePlayer", controller.CreatePlayer(IntPtr.Zero, new CustomPlayerInfo(PlayerType.SourceViewer), timeline, null).GetType().Name);
			Assert.Null(controller.GetDefaultCustomInfo(null));
		}

		[Fact]
		public void AnObjectOfNoOpenDocumentAndAnUnknownRecordGetTheNullPlayee()
		{
			IPlayeeController controller = (IPlayeeController)Activator.CreateInstance(typeof(NGID).Assembly.GetType("CPlayeeController", true), true);
			// Document 999 is not created by this test, so CanCreatePlayee is false for its
			// element 1.
			NGID id = ObjectIds.Of(999, 1);

			Assert.False(controller.CanCreatePlayee(id));
			Assert.Equal("CNullPlayee", controller.CreatePlayee(id).GetType().Name);
			Assert.Equal("CNullPlayee", controller.CreatePlayee(Guid.NewGuid()).GetType().Name);
		}
	}
}
