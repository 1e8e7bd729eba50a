/*
 * Scripts a trailer shot of the player. Awake locks controls, hides the extra trail and starts
 * Animation, which eases the player in, pulls back, warps and dashes off to x = 15. Each move is a
 * separate interpolation coroutine that writes the position through a lambda.
 */
using System.Collections;
using Fenrirex;
using Fenrirex.Steredenn;
using UnityEngine;

public class TrailerScript : MonoBehaviour
{
    public PlayerScript player;
    public SpriteRenderer extraTrailSprite;

    private void Awake()
    {
        player.LockControls(true);
        player.transform.position = new Vector3(-10, 0, 0);

        extraTrailSprite.enabled = false;

        Fenrirex.CameraShaker.ShakeCamera(0.1f, 0.1f);

        StartCoroutine(Animation());
    }

    private IEnumerator Animation()
    {
        Vector3 player1PosStart = new Vector3(-7, 0, 0);
        Vector3 player1PosEnd = new Vector3(-4.25f, 0, 0);

        player.transform.position = player1PosStart;
        yield return new WaitForSeconds(1f);

        float duration = 1f;
        StartCoroutine(Interpolators.Curve(Interpolators.EaseOutCurve, 0, 1, duration, (step) =>
        {
            player.transform.position = Vector3.Lerp(player1PosStart, player1PosEnd, step);
        }));
        // PrepareWarp fires 0.25 s before the ease-in ends, at about 1.75 s.
        yield return new WaitForSeconds(duration - 0.25f);
        player.PrepareWarp();
        yield return new WaitForSeconds(0.25f);

        // The lambdas capture these variables, not their values, so each reassignment is timed to
        // come after the previous interpolation's duration has run out.
        player1PosStart = player.transform.position;
        player1PosEnd = player1PosStart + new Vector3(-0.2f, 0, 0);
        duration = 0.4f;
        StartCoroutine(Interpolators.Linear(0, 1, duration, (step) =>
        {
            player.transform.position = Vector3.Lerp(player1PosStart, player1PosEnd, step);
        }));
        yield return new WaitForSeconds(0.4f);
        player.StartWarp();
        yield return new WaitForSeconds(0.2f);

        player1PosStart = player.transform.position;
        player1PosEnd = new Vector3(15, 0, 0);
        duration = 0.6f;
        StartCoroutine(Interpolators.Curve(Interpolators.EaseInCurve, 0, 1, duration, (step) =>
        {
            player.transform.position = Vector3.Lerp(player1PosStart, player1PosEnd, step);
        }));

        // extra trails
        StartCoroutine(Timer.Start(0.15f, () => { extraTrailSprite.enabled = true; }));

        // Waiting out the dash ends Animation at about 3.2 s. The trail sprite was enabled 0.15 s
        // into the dash.
        yield return new WaitForSeconds(duration);
    }
}
