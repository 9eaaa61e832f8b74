/*
 * Races the tracks through host commands, holding a touch at x 700 to drive or at x 100 to brake
 * and reverse, and checks the car, the HUD, the save file and the scene. The car moves by
 * Physics2D.Step: a body with two wheel joints goes through Drive, which honours the first joint's
 * motor only on the ground, so useMotor and motorSpeed tell ground from air. Each test starts from
 * an empty save folder unless StartWith writes one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class RaceTests : Play
{
    static Transform Car => Find("Car").transform;
    static Rigidbody2D Body => Get<Rigidbody2D>("Car");
    static WheelJoint2D Joint => Get<WheelJoint2D>("Car");

    static void Race(string track) => Run("call Menu LoadGame " + track, "wait 0.1");

    static void DriveTo(float x)
    {
        // The touch stays held until the next touch command; the loop stops at the target x or
        // after 60 half-second waits, 30 s of game time.
        Run("touch 700");
        for (int i = 0; i < 60 && Car.position.x < x; i++) Run("wait 0.5");
    }

    [Theory]
    [InlineData("Grassy_Hills", 100, -12)]
    [InlineData("Rock_Mountain", 60, -12)]
    [InlineData("Toundra", 50, -12)]
    [InlineData("Moon", 80, -2)]
    public void A_track_adds_the_player_eleven_more_chunks_coins_its_obstacles_gravity_and_the_race_music(string track, int coinRate, float gravity)
    {
        Race(track);

        Assert.Equal(track, Application.loadedLevelName);
        Assert.StartsWith("0 m\n", Text("Score"));
        Generator[] chunks = Object.FindObjectsOfType<Generator>();
        // The player's chunk and eleven more sit 500 apart from x -100, so -100, 400, up to 5400;
        // the ray at x 5000 finds ground in the chunk starting at 4900.
        Assert.Equal(Enumerable.Range(0, 12).Select(i => i * 500f - 100), chunks.Select(c => c.transform.position.x));
        Assert.All(chunks, c => Assert.NotEmpty(c.transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh.triangles));
        Assert.NotNull(Physics2D.Raycast(new Vector2(5000, 500), Vector2.down, 1000, ~0).collider);

        float[] coins = Object.FindObjectsOfType<Coin>().Select(c => c.transform.position.x).ToArray();
        // Coins sit at offsets 10, 12 and 14 past each multiple of the rate, from x 20 on; for
        // Grassy_Hills at 100 that is 110, 112, 114, 210 and so on, and the first group must
        // exist.
        Assert.All(coins, x => Assert.True(x >= 20 && new[] { 10f, 12, 14 }.Contains(x % coinRate), x + " is off the coin spacing"));
        Assert.Subset(coins.ToHashSet(), new HashSet<float> { coinRate + 10, coinRate + 12, coinRate + 14 });
        Assert.Equal(track == "Toundra", Object.FindObjectsOfType<Destructible>().Any());
        Assert.Equal(gravity, Physics2D.gravity.y);

        Run("wait 2");
        Assert.Equal("Race music", Get<AudioSource>("FPS Counter").clip.name);
    }

    [Fact]
    public void A_touch_on_the_right_drives_forward_on_the_left_brakes_then_reverses_and_lifted_the_car_rolls_on()
    {
        Race("Grassy_Hills");
        // Throttle starts after 1.5 s; after 4 s of it the HUD must show more than 20 m and more
        // than 30 km/h.
        Run("wait 1.5", "touch 700", "wait 4");
        Match hud = Regex.Match(Text("Score"), @"^(\d+) m\n(\d+) km/h$");
        Assert.True(int.Parse(hud.Groups[1].Value) > 20 && int.Parse(hud.Groups[2].Value) > 30, Text("Score"));

        // A bare touch lifts the finger: the motor goes off, and on the ground the physics step
        // then takes only 1 unit of speed per second off, so the car still moves forward half a
        // second later.
        Run("touch", "wait 0.5");
        Assert.False(Joint.useMotor);
        Assert.True(Body.velocity.x > 0);

        Run("touch 100", "wait 6");
        Assert.True(Body.velocity.x < 0);
    }

    [Fact]
    public void The_motor_is_held_to_the_upgrades_limits_and_pressing_against_the_spin_brakes()
    {
        // Row 1 at level 5 sets the brakes named below; negative motor speeds drive forward, so
        // the most negative value seen over 15 s of throttle is the forward limit.
        StartWith("{\"upgrades\":[0,5,1,1]}");
        Race("Grassy_Hills");
        Run("wait 1.5", "touch 700");
        float lowest = 0;
        for (int i = 0; i < 30; i++, Run("wait 0.5")) lowest = System.Math.Min(lowest, Joint.motor.motorSpeed);
        Assert.Equal(-3000, lowest);

        // On the ground, acceleration alone takes 50 to 60 off in a tenth of a second; the level 5 brakes add 500 to 600.
        // Only tenths spent wholly on the ground count: in the air the motor is let go, and on landing it takes the wheel's spin.
        float fastest = 0;
        Run("touch 100");
        for (int i = 0; i < 50 && Joint.motor.motorSpeed < 0; i++)
        {
            float before = Joint.motor.motorSpeed;
            bool grounded = Joint.useMotor;
            // The six single-frame waits make up the tenth measured below; a gain counts only if
            // useMotor stayed on through all of them.
            for (int frame = 0; frame < 6; frame++) { Run("wait 0"); grounded &= Joint.useMotor; }
            if (grounded) fastest = System.Math.Max(fastest, Joint.motor.motorSpeed - before);
        }
        Assert.InRange(fastest, 500, 700);

        Run("wait 8");
        // Held long enough, reversing stops at 1000, a third of the forward limit in size.
        Assert.Equal(1000, Joint.motor.motorSpeed);
    }

    [Fact]
    public void In_the_air_a_touch_turns_the_car_and_the_air_time_counts_in_the_final_score()
    {
        Race("Moon");
        // Half a second after a throttle touch on the Moon the car is airborne, where the right
        // touch spins it counter-clockwise, giving a positive angular velocity and z.
        Run("touch 700", "wait 0.5");
        Assert.False(Joint.useMotor);
        Assert.True(Body.angularVelocity > 0 && Car.rotation.z > 0);
        float spin = Body.angularVelocity;
        Run("touch 100", "wait 0.5");
        Assert.True(Body.angularVelocity < spin);

        Run("touch", "call Manager GiveUp");
        Match air = Regex.Match(Text("Final score"), @"\+ ([\d.]+)s \((\d+) XP\)");
        Assert.True(float.Parse(air.Groups[1].Value) >= 1 && int.Parse(air.Groups[2].Value) >= 5, Text("Final score"));
    }

    [Fact]
    public void Without_a_new_record_for_15_s_the_countdown_shows_and_the_run_ends_with_the_score_and_xp_saved()
    {
        Race("Rock_Mountain");
        // After 3 s of throttle the finger lifts, and the loop waits up to 90 half-second steps
        // for the run to end, gathering each countdown text it sees.
        Run("touch 700", "wait 3", "touch");
        HashSet<string> countdown = new HashSet<string>();
        for (int i = 0; i < 90 && !CarController.isDead; i++)
        {
            Run("wait 0.5");
            countdown.Add(Text("Countdown"));
        }

        Assert.True(Find("Death screen").activeSelf);
        Assert.Superset(new HashSet<string> { "5", "4", "3", "2", "1" }, countdown);
        Match final = Regex.Match(Text("Final score"), @"^Score :\n   (\d+)m \((\d+) XP\)\n\+ [\d.]+s \((\d+) XP\)\n\+ (\d+) coins \((\d+) XP\)\n= (\d+) XP$");
        // The groups are metres, their XP, air XP, coins, coin XP and total; for example 200 m
        // gives 100 XP and 7 coins give RoundToInt(5.25) = 5 XP.
        int[] n = final.Groups.Cast<Group>().Skip(1).Select(g => int.Parse(g.Value)).ToArray();
        Assert.True(final.Success && n[0] > 0, Text("Final score"));
        Assert.Equal(Mathf.RoundToInt(n[0] * 0.5f), n[1]);
        Assert.Equal(Mathf.RoundToInt(n[3] * 0.75f), n[4]);
        Assert.Equal(n[1] + n[2] + n[4], n[5]);
        // The record lands at index 1 of highScores, Rock_Mountain's slot, and the upgrades stay
        // at the defaults of the empty save.
        Assert.Contains($"\"xp\":{n[5]},\"upgrades\":[1,1,1,1],\"highScores\":[0,{n[0]},0,0]", File.ReadAllText(SavePath));

        Run("key Escape", "wait 0.1");
        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Equal($"Best : {n[0]}m", Find("Rock_Mountain button").transform.FindChild("Best").GetComponent<Text>().text);
    }

    [Fact]
    public void Escape_pauses_resume_goes_on_give_up_ends_the_run_and_garage_returns_with_its_music()
    {
        Race("Grassy_Hills");
        Run("touch 700", "wait 4", "key Escape");
        Vector3 paused = Car.position;
        Run("wait 1");
        Assert.Equal(paused.x, Car.position.x);
        Assert.True(Find("Pause menu").activeSelf && Get<BlurOptimized>("Dynamic camera").enabled);
        Assert.Equal(0.5f, Get<AudioSource>("FPS Counter").volume);

        Run("call Manager Resume", "wait 0.5");
        Assert.True(Car.position.x > paused.x);
        Assert.False(Get<BlurOptimized>("Dynamic camera").enabled);
        Assert.Null(Find("Pause menu"));
        Assert.Equal(1, Get<AudioSource>("FPS Counter").volume);

        Run("call Manager GiveUp");
        Assert.True(CarController.isDead && Find("Death screen").activeSelf);
        Run("call Manager Garage", "wait 3");
        Assert.Equal("Garage", Application.loadedLevelName);
        Assert.Equal(("Garage music", 1f), (Get<AudioSource>("FPS Counter").clip.name, Get<AudioSource>("FPS Counter").volume));
    }

    [Fact]
    public void Coins_the_car_touches_are_collected_into_the_money()
    {
        Race("Grassy_Hills");
        int before = Object.FindObjectsOfType<Coin>().Length;
        DriveTo(600);
        // Collected coins are Coin objects gone from the scene; money started at 0, so it must
        // equal that count exactly.
        int collected = before - Object.FindObjectsOfType<Coin>().Length;

        Assert.True(collected > 0);
        Assert.Equal(collected.ToString(), Text("Coins"));
        Assert.Equal((collected, collected), (SaveLoad.money, GameManager.newCoins));
    }

    [Fact]
    public void After_death_the_ads_button_follows_the_ad_and_the_ad_grants_the_xp_again()
    {
        Race("Rock_Mountain");
        Run("touch 700", "wait 3", "call Manager GiveUp");
        int xp = SaveLoad.xp;
        Assert.True(xp > 0);
        // The button follows adReady within a frame or so: off while false, on once true.
        AdsManager.adReady = false;
        Run("wait 0.1");
        Assert.False(Get<Button>("Ads").interactable);
        AdsManager.adReady = true;
        Run("wait 0.1");
        Assert.True(Get<Button>("Ads").interactable);

        // Advertisement.Show reports Finished a frame later, so 0.1 s is enough for the callback
        // to double the XP, save it, add x2 to the final score, disable the button and leave time
        // running at scale 1.
        Run("call Manager TryLoadAd", "wait 0.1");
        Assert.Equal(2 * xp, SaveLoad.xp);
        Assert.Contains($"\"xp\":{2 * xp},", File.ReadAllText(SavePath));
        Assert.EndsWith($" x2\n= {2 * xp} XP", Text("Final score"));
        Assert.False(Get<Button>("Ads").interactable);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Switch_camera_cycles_the_cameras_until_death_and_the_dynamic_camera_follows_and_zooms_out()
    {
        Race("Grassy_Hills");
        Run("wait 1.5", "touch 700", "wait 6");
        Transform camera = Find("Dynamic camera").transform;
        // After 6 s of throttle the camera stays from 8 behind to 3 ahead of the car in x and has
        // pulled back past z -14.
        Assert.InRange(camera.position.x - Car.position.x, -8, 3);
        Assert.True(camera.position.z < -14, camera.position.ToString());

        Run("call Car SwitchCamera");
        Assert.Equal((false, true), (Get<Camera>("Dynamic camera").enabled, Get<Camera>("Side camera").enabled));
        Run("call Manager GiveUp", "call Car SwitchCamera");
        Assert.Equal((true, false), (Get<Camera>("Dynamic camera").enabled, Get<Camera>("Side camera").enabled));
        Assert.True(Get<BlurOptimized>("Dynamic camera").enabled);
    }

    [Fact]
    public void On_toundra_an_obstacle_breaks_once_when_hit_its_pieces_fall_and_the_snow_follows_the_car()
    {
        Race("Toundra");
        GameObject obstacle = Object.FindObjectsOfType<Destructible>().Single(d => d.transform.position.x == 10).gameObject;
        Transform top = obstacle.transform.GetChild(3);
        float height = top.position.y;
        DriveTo(15);

        // The hit removes the Destructible component and turns its box collider off, so the
        // obstacle can break only once.
        Assert.Null(obstacle.GetComponent<Destructible>());
        Assert.False(obstacle.GetComponent<BoxCollider2D>().enabled);
        Run("wait 1");
        Assert.True(top.position.y < height - 1 && top.GetComponent<CircleCollider2D>().enabled);
        // The snow is held 10 above the car, compared to two decimal places.
        Assert.Equal(Car.position.y + 10, Find("Snow").transform.position.y, 2);
    }
}
