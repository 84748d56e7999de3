/*
 * Drags an object up and down with the pointer and lets it coast after release. OnMouseDown
 * records the grab offset and starts CheckDifference. While move is set, Update keeps the object
 * under the pointer, and OnMouseUp clears both flags. When checkDif drops, CheckDifference either
 * treats the gesture as a tap and raycasts to a Button, or flings the object with decaying speed.
 * MoveUp and MoveDown pull it back when it ends past minY or maxY.
 */
using UnityEngine;
using System.Collections;

public class SwipeVertical : MonoBehaviour
{
    public Camera swipeCamera;
    public LayerMask lm;

    public float autoSwipeSpeed = 10f;
    
    public float minY = -8020f;
    public float maxY = 300f;
    public float border = 10f;
    public float precise = 1f;
    
    public GameObject uMinBorder;
    public GameObject dMaxBorder;

    bool move;
    bool checkDif;

    Vector3 touchVec;
    Transform tr;

    float firstY;
    float secondY;
    float differenceY;
    float timeDif;

    RaycastHit hit;
    int layerMask;

    void Start()
    {
        tr = transform;
        layerMask = lm.value;
        // The limits come from the border objects' local y and replace the inspector defaults.
        // MoveUp and MoveDown show that minY acts as the lower limit and maxY as the upper one.
        minY = uMinBorder.transform.localPosition.y;
        maxY = dMaxBorder.transform.localPosition.y;
    }

    public void SetStartPos(float startPosY)
    {
        transform.position = new Vector3(transform.position.x, startPosY, transform.position.z);
    }

    void Update()
    {
        if(move)
        {
            touchVec = swipeCamera.ScreenToWorldPoint(Input.mousePosition);

            // Subtracting the grab offset keeps the point first touched under the pointer instead
            // of snapping the object's origin to it. x and z are kept, so the motion stays
            // vertical.
            touchVec.y = touchVec.y - differenceY;
            touchVec.x = tr.position.x;
            touchVec.z = tr.position.z;

            tr.position = touchVec;
        }
    }

    /// <summary>
    /// Raises the object while it is below minY, then snaps it exactly to minY so the last step's
    /// overshoot is removed. Each step moves autoSwipeSpeed * deltaTime * 150 units.
    /// </summary>
    IEnumerator MoveUp(){
        while(tr.position.y < minY){
            tr.position += -Vector3.down * autoSwipeSpeed * Time.deltaTime * 150;
            yield return new WaitForSeconds(0.01f);
        }
        tr.position = new Vector3(tr.position.x, minY, tr.position.z);
        yield return null;
    }

    /// <summary>
    /// Mirror of MoveUp: lowers the object while it is above maxY, then snaps it to maxY.
    /// </summary>
    IEnumerator MoveDown(){
        while(tr.position.y > maxY){
            tr.position += Vector3.down * autoSwipeSpeed * Time.deltaTime * 150;
            yield return new WaitForSeconds(0.01f);
        }
        tr.position = new Vector3(tr.position.x, maxY, tr.position.z);
        yield return null;
    }

    IEnumerator CheckDifference(){
        float lastY = 0f;
        float previousY = 0f;
        float flingSpeed = 0f;
        float dragDistance = 0f;
        float startSwipeY = 0f;

        lastY = tr.position.y;
        startSwipeY = lastY;
        
        // Samples the position every frame while the pointer is down; on release previousY and
        // lastY hold the last two samples, so flingSpeed is the final per-frame motion.
        while(checkDif){
            previousY = lastY;
            lastY = tr.position.y;
            yield return new WaitForSeconds(0.001f);
        }
        // A positive value means the object moved down in the final frame, so up becomes false.
        // The sign is then dropped, leaving flingSpeed as a magnitude.
        flingSpeed = previousY - lastY;
        // dragDistance is the total distance dragged since press, used to tell a tap from a swipe.
        dragDistance = startSwipeY - lastY;
        if (dragDistance < 0)
            dragDistance = -dragDistance;


        bool up;
        if (flingSpeed > 0)
            up = false;
        else{
            up = true;
            flingSpeed = -flingSpeed;
        }
        
        // timeDif held the press time set in OnMouseDown; from here on it is the press duration.
        timeDif = Time.time - timeDif;

        // A release under one second after the press with under 5 units of drag counts as a tap.
        // The 500-unit raycast picks the Button under the pointer and runs its OnTouchUp.
        if (timeDif < 1 && dragDistance < 5){
            Ray ray = swipeCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, 500f, layerMask))
            {
                Button currentBtn = hit.transform.gameObject.GetComponent<Button>();

                if(currentBtn != null)
                {
                    currentBtn.OnTouchUp();
                }
            }
        }

        else

        if (lastY > minY && lastY < maxY)
        {
            // The fling runs only when the release happens inside the limits, because outside them
            // OnMouseUp has already started the return. Example with autoSwipeSpeed 10 and
            // deltaTime 0.02: a last-frame motion of 30 doubles to 60, and each step subtracts 20.
            // The moves therefore use speeds 60, 40 and 20 (12, 8 and 4 units), and the loop ends
            // at 0.
            flingSpeed *= 2;
            while(flingSpeed > precise){
                if(up){
                    // The coast may run up to border past a limit before its speed is zeroed; the
                    // check after the loop then pulls it back.
                    if(tr.position.y < maxY + border){
                        tr.position += -Vector3.down * autoSwipeSpeed * Time.deltaTime * flingSpeed;
                    }
                    else flingSpeed = 0;
                }
                if(!up){
                    if(tr.position.y > minY - border){
                        tr.position += Vector3.down * autoSwipeSpeed * Time.deltaTime * flingSpeed;
                    }
                    else flingSpeed = 0;
                }

                flingSpeed -= Time.deltaTime * 1000;
                if (flingSpeed < 0)
                    flingSpeed = 0;
                yield return new WaitForSeconds(0.01f);
            }

            // Any overshoot left by the coast is handed to MoveUp or MoveDown.
            if(tr.position.y < minY)StartCoroutine(MoveUp());
            else
            if(tr.position.y > maxY)StartCoroutine(MoveDown());
        }
        

        yield return null;
    }

    void OnMouseDown(){
        move = true;
        checkDif = true;

        // Stopping CheckDifference by name ends a fling still coasting from the previous release,
        // so the new drag starts from the current position.
        StopCoroutine("CheckDifference");
        StopCoroutine("MoveTop");
        StopCoroutine("MoveBot");

        touchVec = swipeCamera.ScreenToWorldPoint(Input.mousePosition);
        differenceY = touchVec.y - tr.position.y;

        StartCoroutine("CheckDifference");
        // Setting the press time after StartCoroutine still gives the right duration, because
        // CheckDifference reads timeDif only after release.
        timeDif = Time.time;
    }

    void OnMouseUp(){
        move = false;
        checkDif = false;

        if(tr.position.y < minY){
            StartCoroutine("MoveUp");
        }
        else if(tr.position.y > maxY){
            StartCoroutine("MoveDown");
        }
    }
}
