/*
 * Each test builds a small scene, advances it with Engine.Frame at 60 frames a second and reads
 * bullet positions back to check a BulletML feature. Patterns are given as XML text. Either an
 * enemy built by EnemyBuilder runs them through BulletManagerScript, or a bare BulletSourceScript
 * does. Bullets are found again each frame by type, so one test's objects must not leak into the
 * next. Headings are derived from two positions and normalised so that angles such as -143° and
 * 217° compare equal. The last tests check the expression parser, helper-made bullets and the
 * frame-rate adapter outside any pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BulletMLLib;
using Fenrirex.BulletML;
using Fenrirex.Steredenn;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemy bullet patterns: BulletSourceScript runs its BulletML through BulletManagerScript, triggers reach
/// BulletLinkScript; the expressions; the helper's rotated bullets.
/// </summary>
public class BulletMLTests
{
    /// <summary>
    /// One frame at 60 fps; every Engine.Frame call here advances time by this step.
    /// </summary>
    const float Frame = 1f / 60f;

    public BulletMLTests()
    {
        // xUnit creates a new instance for each test, so this runs before every test and clears
        // the objects the previous one created.
        Engine.Reset();
    }

    static BulletScript[] Bullets()
    {
        // Returns every BulletScript in the scene in no promised order, so the tests sort headings
        // or use Except rather than rely on indexes.
        return UnityEngine.Object.FindObjectsOfType<BulletScript>();
    }

    /// <summary>The direction in degrees that the bullet moved in during the last frame.</summary>
    static float Heading(Vector3 before, BulletScript bullet)
    {
        // Atan2 gives degrees counter-clockwise from +x in the range -180 to 180; a move of (-8,
        // -6) gives -143.13.
        Vector3 d = bullet.transform.position - before;
        return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
    }

    static float Turn(float degrees)
    {
        // C# % keeps the dividend's sign, so adding 360 and taking % again maps any angle into [0,
        // 360): -100 gives -100, then 260, then 260; 400 gives 40.
        return (degrees % 360f + 360f) % 360f;
    }

    [Fact]
    public void AnEnemyFiresItsPatternAtThePlayerAndItsTriggerPlaysASound()
    {
        // Three aimed shots and a trigger on the first firing frame, a 10-frame wait, then three
        // sequence shots 5 frames apart whose speed comes from the bulletRef parameter.
        const string pattern = @"<bulletml type=""horizontal"">
  <action label=""top"">
    <fire><direction type=""aim"">-20</direction><speed>0.1</speed><bullet/></fire>
    <fire><direction type=""aim"">0</direction><speed>0.1</speed><bullet/></fire>
    <fire><direction type=""aim"">20</direction><speed>0.1</speed><bullet/></fire>
    <trigger>sound=destroyer_on</trigger>
    <wait>10</wait>
    <repeat><times>3</times>
      <action>
        <fire><direction type=""sequence"">90</direction><bulletRef label=""slow""><param>0.05</param></bulletRef></fire>
        <wait>5</wait>
      </action>
    </repeat>
  </action>
  <bullet label=""slow""><speed>$1</speed></bullet>
</bulletml>";
        // Clears earlier recordings so the assertions see only this pattern's sound.
        FMOD_StudioSystem.instance.OneShots.Clear();
        BulletManagerScript manager = null;
        BanksScene.Load(_ =>
        {
            EnemyBuilder.Camera();
            // The labels passed here are the names the spawned bullets start with, as the
            // StartsWith checks show.
            manager = EnemyBuilder.BulletManager("bullet", "slow");
            EnemyBuilder.Player(new Vector3(-4f, -3f, 0f));
            EnemyBuilder.SimpleEnemy(new Vector3(4f, 3f, 0f), pattern);
        });
        var triggers = new List<string>();
        // The source reported is the enemy's gun object, so entries read "gun:<trigger text>".
        manager.OnTrigger += (source, trigger) => triggers.Add(source.name + ":" + trigger);

        // Frame 1 the enemy spawns and sees itself on screen, which switches its gun on; frame 2 the gun fires.
        Engine.Frame(Frame);
        Assert.Empty(Bullets());
        Assert.Empty(FMOD_StudioSystem.instance.OneShots);
        Engine.Frame(Frame);
        BulletScript[] volley = Bullets();
        Assert.Equal(3, volley.Length);
        Assert.All(volley, b => Assert.Equal(new Vector2(4f, 3f), (Vector2)b.transform.position));
        Assert.Equal(new[] { "gun:sound=destroyer_on" }, triggers);
        Assert.Equal("event:/destroyer_on", FMOD_StudioSystem.instance.OneShots.Single().Key);
        Assert.Equal(new Vector3(4f, 3f, 0f), FMOD_StudioSystem.instance.OneShots.Single().Value);

        // Aimed at the player, down-left (-143.13°), 20° to either side, 0.1 a frame.
        Engine.Frame(Frame);
        // The vector from the enemy at (4, 3) to the player at (-4, -3) is (-8, -6), which gives
        // -143.13°.
        float aim = Mathf.Atan2(-6f, -8f) * Mathf.Rad2Deg;
        var headings = volley.Select(b => Heading(new Vector3(4f, 3f), b)).OrderBy(h => h).ToArray();
        Assert.Equal(aim - 20f, headings[0], 2);
        Assert.Equal(aim, headings[1], 2);
        Assert.Equal(aim + 20f, headings[2], 2);
        Assert.All(volley, b => Assert.StartsWith("bullet", b.name));
        // After one frame a bullet is exactly its speed away from the muzzle, so BulletML speed
        // counts in units per frame.
        Assert.Equal(0.1f, Vector3.Distance(volley[0].transform.position, new Vector3(4f, 3f)), 4);

        // Then every 5 frames from frame 12 a slow bullet, each turned 90° clockwise from the shot before.
        var fired = new List<int>();
        // BulletML angles turn clockwise, so the volley's last shot, aim +20, has a math heading
        // of aim - 20. Each sequence +90 then subtracts 90.
        float expected = aim - 20f;
        for (int frame = 4; frame <= 30; frame++)
        {
            BulletScript[] before = Bullets();
            Engine.Frame(Frame);
            // The shot fired in this frame is the only bullet that was not present before it.
            BulletScript shot = Bullets().Except(before).SingleOrDefault();
            if (shot != null)
            {
                fired.Add(frame);
                // One more frame lets the new shot move so it has a heading, and the loop counter
                // skips that frame.
                Engine.Frame(Frame);
                frame++;
                expected -= 90f;
                // Both sides are normalised because the running expected value keeps falling below
                // -360.
                Assert.Equal(Turn(expected), Turn(Heading(new Vector3(4f, 3f), shot)), 2);
                Assert.StartsWith("slow", shot.name);
                Assert.Equal(0.05f, Vector3.Distance(shot.transform.position, new Vector3(4f, 3f)), 4);
            }
        }
        // Firing on frame 2 plus a wait of 10 gives frame 12; each wait of 5 then adds 17 and 22.
        Assert.Equal(new[] { 12, 17, 22 }, fired);
        // The trigger ran once; the repeat block never reaches it again.
        Assert.Single(FMOD_StudioSystem.instance.OneShots);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABulletTurnsSpeedsUpAcceleratesAndVanishesAsItsActionsSay()
    {
        // In a vertical pattern 0° is up and angles turn clockwise, so the absolute 90 passed as
        // $1 sends the bullet right.
        const string pattern = @"<?xml version=""1.0"" ?>
<!DOCTYPE bulletml SYSTEM ""bulletml.dtd"">
<bulletml type=""vertical"" xmlns=""http://www.asahi-net.or.jp/~cs8k-cyu/bulletml"">
  <action label=""top""><fireRef label=""shot""><param>90</param></fireRef></action>
  <fire label=""shot"">
    <direction type=""absolute"">$1</direction>
    <speed>0.1</speed>
    <bullet>
      <action>
        <wait>2</wait>
        <changeDirection><direction type=""absolute"">180</direction><term>1</term></changeDirection>
        <changeSpeed><speed type=""relative"">0.1</speed><term>1</term></changeSpeed>
        <wait>2</wait>
        <actionRef label=""stop""/>
      </action>
    </bullet>
  </fire>
  <action label=""stop"">
    <changeSpeed><speed>0</speed><term>1</term></changeSpeed>
    <accel><horizontal>-0.05</horizontal><term>1</term></accel>
    <wait>2</wait>
    <vanish/>
  </action>
</bulletml>";
        EnemyBuilder.BulletManager("bullet");
        new GameObject("source").AddComponent<BulletSourceScript>().xmlFile = new TextAsset(pattern);

        // Right (90° clockwise from up) for 2 frames, down twice as fast for 2, then left by acceleration alone.
        var expected = new[] { (0f, 0f), (0.1f, 0f), (0.2f, 0f), (0.2f, -0.2f), (0.2f, -0.4f), (0.15f, -0.4f), (0.1f, -0.4f) };
        foreach ((float x, float y) in expected)
        {
            Engine.Frame(Frame);
            Vector3 p = Bullets().Single().transform.position;
            Assert.Equal(x, p.x, 4);
            Assert.Equal(y, p.y, 4);
        }
        // The stop action's wait of 2 has ended, so vanish removes the bullet on this eighth
        // frame.
        Engine.Frame(Frame);
        Assert.Empty(Bullets());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ASourceFiresWhileEnabledAndResetOrANewFileStartsItOver()
    {
        // once fires a single bullet and then waits long enough that it never fires again during
        // the test.
        const string once = @"<bulletml><action label=""top""><fire><bullet/></fire><wait>100</wait></action></bulletml>";
        // twice has two top-level actions, and each fires one bullet when the source starts.
        const string twice = @"<bulletml><action label=""top1""><fire><bullet/></fire></action><action label=""top2""><fire><bullet/></fire></action></bulletml>";
        EnemyBuilder.BulletManager("bullet");
        var source = new GameObject("source").AddComponent<BulletSourceScript>();
        source.xmlFile = new TextAsset(once);

        var counts = new List<int>();
        Action frame = () =>
        {
            Engine.Frame(Frame);
            counts.Add(Bullets().Length);
        };
        frame();
        frame();
        source.Reset();
        frame();
        source.enabled = false;
        source.Reset();
        frame();
        source.enabled = true;
        frame();
        source.xmlFile = new TextAsset(twice);
        frame();
        source.xmlFile = null;
        frame();
        // Bullets stay, so counts add up: 1 fired, still 1, 2 after Reset, no shot while disabled,
        // 3 once enabled again, +2 for the two tops, none with no file.
        Assert.Equal(new[] { 1, 1, 2, 2, 3, 5, 5 }, counts);
    }

    [Fact]
    public void EquationsFollowTheOrderOfOperationsWithParametersAndRank()
    {
        // The difficulty set here is what $rank evaluates to.
        EnemyBuilder.BulletManager("bullet").difficulty = 0.25f;
        Func<string, float> solve = text =>
        {
            var equation = new BulletMLEquation();
            equation.Parse(text);
            // The lookup maps parameter index n to n × 10, so $1 is 10 and $2 is 20.
            return equation.Solve(index => index * 10f);
        };

        Assert.Equal(7f, solve("1 + 2 * 3"));
        Assert.Equal(9f, solve("(1+2)*3"));
        // Subtraction and division associate left: (10 - 4) - 3 = 3 and (12 / 3) / 2 = 2.
        Assert.Equal(3f, solve("10 - 4 - 3"));
        Assert.Equal(2f, solve("12 / 3 / 2"));
        // % and * share a precedence level: 7 % 4 = 3, and 3 × 2 = 6.
        Assert.Equal(6f, solve("7 % 4 * 2"));
        Assert.Equal(-6f, solve("-2 * 3"));
        Assert.Equal(-4f, solve("2 * -(1 + 1)"));
        // 10 + 20 × 2 = 50, and $rank 0.25 × 4 = 1.
        Assert.Equal(50f, solve("$1 + $2 * 2"));
        Assert.Equal(1f, solve("$rank * 4"));
        Assert.InRange(solve("$rand"), 0f, 1f);
        // A dangling operator, an unbalanced parenthesis or an unknown $ name is rejected with
        // FormatException.
        Assert.Throws<FormatException>(() => solve("1 +"));
        Assert.Throws<FormatException>(() => solve("(1 + 2"));
        Assert.Throws<FormatException>(() => solve("1 + 2)"));
        Assert.Throws<FormatException>(() => solve("$nope"));
    }

    [Fact]
    public void ARotatedHelperBulletMovesUpOrDownAsAsked()
    {
        EnemyBuilder.BulletManager("bullet");
        // Both bullets start at (1, 1) with speed 0.1; only the direction vectors differ, and
        // their lengths differ too.
        BulletScript up = BulletMLHelper.CreateBullet("bullet", new Vector3(1f, 1f), new Vector3(0f, 2f), 0.1f, 10f, true);
        BulletScript down = BulletMLHelper.CreateBullet("bullet", new Vector3(1f, 1f), new Vector3(0f, -1f), 0.1f, 10f, true);

        Engine.Frame(Frame);
        Engine.Frame(Frame);

        // After two frames each bullet has moved 0.2 along its direction, so the length of the
        // direction vector does not affect speed.
        Assert.Equal(1f, up.transform.position.x, 4);
        Assert.Equal(1.2f, up.transform.position.y, 4);
        Assert.Equal(1f, down.transform.position.x, 4);
        Assert.Equal(0.8f, down.transform.position.y, 4);
    }

    [Fact]
    public void WithoutVSyncOrATargetFrameRateAFrameIsASixtiethOfASecond()
    {
        // -1 is Unity's value for no target frame rate, which is the precondition for an adapter
        // of exactly 1.
        Assert.Equal(-1, Application.targetFrameRate);
        Assert.Equal(1f, GameManager.FrameAdapter());
    }
}
