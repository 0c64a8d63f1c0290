/*
 * Exercises the recipe lock table through GarletorOpenRecipes: taking a lock, reporting it to a
 * second user, taking it over, reopening it and removing locks. Within each test the assertions
 * run in order, because each call reads or changes the rows the previous call left.
 */
using BelraBex;
using Suite.Tests;
using Xunit;

namespace BelraBex.Tests
{
    public class RecipeLockTests
    {
        public RecipeLockTests()
        {
            // xUnit builds a new instance for every test, so this empties the table before each
            // one; rows left by another test would change every count below.
            TestDatabase.Clear("SsOpenRecipes");
        }

        [Fact]
        public void ALockIsTakenReportedToAnotherUserAndTakenOver()
        {
            Assert.False(GarletorOpenRecipes.CheckActiveRecipes());
            Assert.Equal(-1, GarletorOpenRecipes.GetUserID(10, 1));
            // With no row for recipe 10, user 1 opening it returns false and records the lock, as
            // the next two asserts confirm.
            Assert.False(GarletorOpenRecipes.RecipeExist(10, -1, false, 1));
            Assert.True(GarletorOpenRecipes.recipeAlreadyExist(10, 1));
            Assert.True(GarletorOpenRecipes.CheckActiveRecipes());

            int vOtherUser = GarletorOpenRecipes.GetUserID(10, 2);
            Assert.Equal(1, vOtherUser);
            Assert.True(GarletorOpenRecipes.RecipeExist(10, vOtherUser, false, 2));
            Assert.False(GarletorOpenRecipes.recipeAlreadyExist(10, 2));

            // Passing true takes the lock over: the call returns false, the lock moves from user 1
            // to user 2, and the count of 1 shows the row was reassigned, not duplicated.
            Assert.False(GarletorOpenRecipes.RecipeExist(10, vOtherUser, true, 2));
            Assert.False(GarletorOpenRecipes.recipeAlreadyExist(10, 1));
            Assert.True(GarletorOpenRecipes.recipeAlreadyExist(10, 2));
            Assert.Equal(1L, TestDatabase.Scalar("SELECT COUNT(*) FROM SsOpenRecipes"));
        }

        [Fact]
        public void TheActiveUserOpeningItsOwnLockAgainAddsNoRow()
        {
            Assert.False(GarletorOpenRecipes.RecipeExist(10, -1, false, 1));
            Assert.False(GarletorOpenRecipes.RecipeExist(10, -1, false, 1));
            // Opening recipe 0 adds no row, so the count stays at the single lock from the first
            // call.
            Assert.False(GarletorOpenRecipes.RecipeExist(0, -1, false, 1));
            Assert.Equal(1L, TestDatabase.Scalar("SELECT COUNT(*) FROM SsOpenRecipes"));
        }

        [Fact]
        public void LocksAreRemovedOneAtATimeByUserOrAll()
        {
            TestDatabase.Execute("INSERT INTO SsOpenRecipes (OpenRecipeID,RecipeID,UserID) VALUES (1,10,1),(2,10,1),(3,11,1),(4,12,2)");

            // Rows 1 and 2 both lock recipe 10 for user 1, and one call removes only one of them,
            // leaving a count of 1.
            GarletorOpenRecipes.RemoveRecipe(10, 1);
            Assert.Equal(1L, TestDatabase.Scalar("SELECT COUNT(*) FROM SsOpenRecipes WHERE RecipeID=10"));

            GarletorOpenRecipes.RemoveUserRecipes(1);
            Assert.Equal(0L, TestDatabase.Scalar("SELECT COUNT(*) FROM SsOpenRecipes WHERE UserID=1"));
            Assert.True(GarletorOpenRecipes.recipeAlreadyExist(12, 2));

            GarletorOpenRecipes.RemoveAllRecipes();
            Assert.False(GarletorOpenRecipes.CheckActiveRecipes());
        }
    }
}
