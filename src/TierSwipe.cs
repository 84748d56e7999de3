/*
 * Drags a horizontal map strip with the pointer, coasts it after release, and scrolls it
 * automatically to a track pin, the avatar's pin or a tier lock. Every change of the strip's x is
 * followed by repositioning mapCamera with the same formula, so the camera trails the strip scaled
 * by backMultiplier. OnMouseDown, Update, CheckDifference and OnMouseUp share the move, checkDif,
 * differenceX and timeDif state, and taps are raycast to a TrackPin. Update also shows a
 * playerTracking marker whenever the avatar's pin lies past either camera border.
 */
using UnityEngine;
using System.Collections;

public class TierSwipe : MonoBehaviour
{
    public Camera swipeCamera;
    public LayerMask lm;

    public float autoSwipeSpeed = 10f;

    public float minX = -8020f;
    public float maxX = 300f;
    public float border = 10f;
    public float precise = 1f;
    /// <summary>
    /// Converts strip movement into mapCamera movement: mapCamera.x = backCamStartX - (maxX - strip
    /// x) * backMultiplier. With backCamStartX 0, maxX 300 and the strip at 100, the camera sits at
    /// -200 * 0.065 = -13. With the strip at maxX, the camera is back at its start.
    /// </summary>
    public float backMultiplier = 0.065f;

    public GameObject lMinBorder;
    public GameObject rMaxBorder;
    public Transform mapCamera;
    public GameObject lCameraBorder;
    public GameObject rCameraBorder;
    public GameObject playerTracking;

    bool move;
    bool checkDif;

    Vector3 touchVec;
    Transform tr;

    float firstX;
    float secondX;
    float differenceX;
    float timeDif;

    /// <summary>
    /// mapCamera's x at Start, which anchors the camera formula.
    /// </summary>
    float backCamStartX;
    /// <summary>
    /// The marker's starting x and x scale, kept so Update can mirror it to the other side by
    /// negating both.
    /// </summary>
    float playerAvatarStartX;
    float playerAvatarScaleX;

    RaycastHit hit;
    int layerMask;
    float avatarX;
    /// <summary>
    /// Starts at -1, and the auto-scroll loops compare pin or lock x against it.
    /// </summary>
    float camPosX = -1f;

    void Start()
    {
        tr = transform;
        layerMask = lm.value;
        minX = lMinBorder.transform.localPosition.x;
        maxX = rMaxBorder.transform.localPosition.x;
        backCamStartX = mapCamera.transform.position.x;

        // The marker starts hidden; its position and scale are still readable after deactivation.
        playerTracking.SetActive(false);
        playerAvatarStartX = playerTracking.transform.position.x;
        playerAvatarScaleX = playerTracking.transform.localScale.x;
        // Places the camera for the strip's starting x before any drag.
        mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
    }

    public void SetStartPos(float startPosX)
    {
        transform.position = new Vector3(startPosX, transform.position.y, transform.position.z);
    }

    void Update()
    {
        if(move)
        {
            touchVec = swipeCamera.ScreenToWorldPoint(Input.mousePosition);

            // Subtracting the grab offset keeps the touched point under the pointer. y and z are
            // kept, so only x changes.
            touchVec.x = touchVec.x - differenceX;
            touchVec.y = tr.position.y;
            touchVec.z = tr.position.z;

            tr.position = touchVec;
            mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
        }

        // The avatar's pin x is read every frame, whether or not a drag is active.
        avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;

        // A 30-unit margin past each camera border decides when the marker appears. Off the right
        // side it goes to -playerAvatarStartX with a negative x scale, mirroring the left-side
        // placement, and its y and z scale are set to the same size.
        if (avatarX > rCameraBorder.transform.position.x + 30f && !playerTracking.activeSelf) {
            playerTracking.SetActive(true);
            playerTracking.transform.position = new Vector3(-playerAvatarStartX, playerTracking.transform.position.y, playerTracking.transform.position.z);
            playerTracking.transform.localScale = new Vector3(-playerAvatarScaleX, playerAvatarScaleX, playerAvatarScaleX);
        }
        else if (avatarX < lCameraBorder.transform.position.x - 30f && !playerTracking.activeSelf) {
            playerTracking.SetActive(true);
            playerTracking.transform.position = new Vector3(playerAvatarStartX, playerTracking.transform.position.y, playerTracking.transform.position.z);
            playerTracking.transform.localScale = new Vector3(playerAvatarScaleX, playerAvatarScaleX, playerAvatarScaleX);
        }
        else
        if(playerTracking.activeSelf)
        {
            // Since the first two branches require the marker to be hidden, its side is chosen
            // only when it appears. It hides again once the avatar x lies between left border - 30
            // and right border + 30.
            if (avatarX > lCameraBorder.transform.position.x - 30f) {
                if (avatarX < rCameraBorder.transform.position.x + 30f) {
                    playerTracking.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Moves the strip right (-Vector3.left is +x) while it is left of minX. It then snaps to minX
    /// and places the camera once more for the snapped position.
    /// </summary>
    IEnumerator MoveLeft(){
        while(tr.position.x < minX){
            tr.position += -Vector3.left * autoSwipeSpeed * Time.deltaTime * 150;
            mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
            yield return new WaitForSeconds(0.01f);
        }
        tr.position = new Vector3(minX, tr.position.y, tr.position.z);
        mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x )* backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
        yield return null;
    }

    /// <summary>
    /// Mirror of MoveLeft: moves the strip left while it is past maxX, then snaps to maxX.
    /// </summary>
    IEnumerator MoveRight(){
        while(tr.position.x > maxX){
            tr.position += Vector3.left * autoSwipeSpeed * Time.deltaTime * 150;
            mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
            yield return new WaitForSeconds(0.01f);
        }
        tr.position = new Vector3(maxX, tr.position.y, tr.position.z);
        mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
        yield return null;
    }

    /// <summary>
    /// The guard is needed because Unity will not start a coroutine on an inactive GameObject. slow
    /// selects speed factor 6 instead of 20.
    /// </summary>
    public void MoveToTrack(int index, bool slow = false) {
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(MoveToTrackPin(index, slow));
        }
    }

    public void MoveToAvatar(){
        // Passes the avatar's pin to ForceNavigateTo before scrolling. MoveTo is started by name,
        // so it can also be stopped by name.
        MIVEFEN.ExtendedInput.Navigation.NavigationManager.ForceNavigateTo(MainMap.instance.track[MainMap.instance.avatarPin], true);
        StartCoroutine("MoveTo");
    }

    public void MoveToNewTrack(){
        StartCoroutine("MoveToSlow");
    }

    public void MoveToTier(int tierNr){
        StartCoroutine(MoveToTierLock(tierNr));
    }

    /// <summary>
    /// Each step moves the strip autoSwipeSpeed * speedFactor units with no Time.deltaTime factor,
    /// for example 10 * 20 = 200 units per step, or 60 when slow. A pin right of camPosX moves the
    /// strip left, otherwise right. The pin's x is read again after every step for the loop test.
    /// </summary>
    IEnumerator MoveToTrackPin(int index, bool slow)
    {
        float trackPinX = MainMap.instance.track[index].transform.position.x;
        float speedFactor = slow ? 6f : 20f;
        if (trackPinX > camPosX)
        {
            while (camPosX < trackPinX){
                tr.position += Vector3.left * autoSwipeSpeed * speedFactor;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                trackPinX = MainMap.instance.track[index].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        else
        {
            while (camPosX > trackPinX){
                tr.position -= Vector3.left * autoSwipeSpeed * speedFactor;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                trackPinX = MainMap.instance.track[index].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Same scrolling as MoveToTrackPin at factor 20, aimed at the avatar's pin.
    /// </summary>
    IEnumerator MoveTo()
    {
        float avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;
        if (avatarX > camPosX)
        {
            while (camPosX < avatarX){
                tr.position += Vector3.left * autoSwipeSpeed * 20;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        else
        {
            while (camPosX > avatarX){
                tr.position -= Vector3.left * autoSwipeSpeed * 20;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Same as MoveTo, but at factor 6.
    /// </summary>
    IEnumerator MoveToSlow()
    {
        float avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;
        if (avatarX > camPosX){
            while (camPosX < avatarX)
                {
                tr.position += Vector3.left * autoSwipeSpeed * 6;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        else
        {
            while (camPosX > avatarX){
                tr.position -= Vector3.left * autoSwipeSpeed * 6;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                avatarX = MainMap.instance.track[MainMap.instance.avatarPin].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        yield return null;
    }
    /// <summary>
    /// Scrolls at factor 20 toward the tier lock object, then waits one frame and calls UnlockTier.
    /// Stopping the coroutine early also skips the unlock.
    /// </summary>
    IEnumerator MoveToTierLock(int tierNr)
    {
        float tierLockX = MainMap.instance.tierLockObj[tierNr].transform.position.x;
        if (tierLockX > camPosX){
            while (camPosX < tierLockX){
                tr.position += Vector3.left * autoSwipeSpeed * 20;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                tierLockX = MainMap.instance.tierLockObj[tierNr].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        else {
            while (camPosX > tierLockX){
                tr.position -= Vector3.left * autoSwipeSpeed * 20;
                mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                tierLockX = MainMap.instance.tierLockObj[tierNr].transform.position.x;
                yield return new WaitForSeconds(0.01f);
            }
            yield return null;
        }
        yield return null;
        MainMap.instance.UnlockTier(tierNr);
    }

    IEnumerator CheckDifference(){
        float lastX = 0f;
        float previousX = 0f;
        float flingSpeed = 0f;
        float dragDistance = 0f;
        float startSwipeX = 0f;

        lastX = tr.position.x;
        startSwipeX = lastX;
        
        while(checkDif){
            previousX = lastX;
            lastX = tr.position.x;
            yield return new WaitForSeconds(0.001f);
        }
        // On release, previousX and lastX are the last two per-frame samples, so flingSpeed is the
        // final frame's motion. A positive value means the strip moved left, giving movingRight
        // false, and the sign is then dropped.
        flingSpeed = previousX - lastX;
        // Total drag since the press, kept as a magnitude for the tap test.
        dragDistance = startSwipeX - lastX;
        if (dragDistance < 0)
            dragDistance = -dragDistance;


        bool movingRight;
        if (flingSpeed > 0)
            movingRight = false;
        else{
            movingRight = true;
            flingSpeed = -flingSpeed;
        }
        
        // timeDif changes from the press time to the press duration.
        timeDif = Time.time - timeDif;

        // A tap needs both under one second and under 5 units of drag.
        if (timeDif < 1f && dragDistance < 5f){
            Ray ray = swipeCamera.ScreenPointToRay(Input.mousePosition);
            //jezeli klikniecie lub szybki swipe, to nawiguje do pinezki
            if (Physics.Raycast(ray, out hit, 500f, layerMask))
            {
                TrackPin selectedPin = hit.transform.gameObject.GetComponent<TrackPin>();

                if(selectedPin != null)
                {
                selectedPin.SelectTrack();
                }
            }
        }

        else

        if (lastX > minX && lastX < maxX)
        {
            // The coast runs only if the release was inside the limits; otherwise OnMouseUp has
            // already started MoveLeft or MoveRight. The speed is doubled, applied as
            // autoSwipeSpeed * deltaTime * speed per step, and cut by deltaTime * 1000 each step.
            // With deltaTime 0.02, a final motion of 30 gives steps at 60, 40 and 20, which with
            // autoSwipeSpeed 10 are 12, 8 and 4 units.
            flingSpeed *= 2;
            while(flingSpeed > precise){
                if(movingRight){
                    // The coast may run up to border past a limit, where the speed is zeroed to
                    // end the loop.
                    if(tr.position.x < maxX + border){
                        tr.position += -Vector3.left * autoSwipeSpeed * Time.deltaTime * flingSpeed;
                        mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                    }
                    else flingSpeed = 0;
                }
                if(!movingRight){
                    if(tr.position.x > minX - border){
                        tr.position += Vector3.left * autoSwipeSpeed * Time.deltaTime * flingSpeed;
                        mapCamera.transform.position = new Vector3(backCamStartX - (maxX - tr.position.x) * backMultiplier, mapCamera.transform.position.y, mapCamera.transform.position.z);
                    }
                    else flingSpeed = 0;
                }

                flingSpeed -= Time.deltaTime * 1000;
                if (flingSpeed < 0)
                    flingSpeed = 0;
                yield return new WaitForSeconds(0.01f);
            }

            // Any overshoot left by the coast is returned by MoveLeft or MoveRight.
            if(tr.position.x < minX)StartCoroutine(MoveLeft());
            else
            if(tr.position.x > maxX)StartCoroutine(MoveRight());
        }
        

        yield return null;
    }

    void OnMouseDown(){
        move = true;
        checkDif = true;

        // Stopping CheckDifference by name ends a fling still coasting from the previous release,
        // so the new drag starts from the strip's current x.
        StopCoroutine("CheckDifference");
        StopCoroutine("MoveTop");
        StopCoroutine("MoveBot");

        touchVec = swipeCamera.ScreenToWorldPoint(Input.mousePosition);
        // Offset between the pointer and the strip, used by Update for the whole drag.
        differenceX = touchVec.x - tr.position.x;

        StartCoroutine("CheckDifference");
        // Set after StartCoroutine, which still gives the right duration because CheckDifference
        // reads timeDif only after release.
        timeDif = Time.time;
    }

    void OnMouseUp(){
        move = false;
        checkDif = false;

        // A release past a limit starts the return at once. CheckDifference's coast separately
        // requires lastX to be inside the limits.
        if(tr.position.x < minX){
            StartCoroutine("MoveLeft");
        }
        else if(tr.position.x > maxX){
            StartCoroutine("MoveRight");
        }
    }
}
