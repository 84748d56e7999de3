/*
 * Forwards a navigation select to control.Invoke("OnFlowSelect") with zero delay.
 */
using UnityEngine;

public class AchievClaimButton : Button {
    
	
	
	public override void NaviSelect(){
        control.Invoke("OnFlowSelect", 0);
        
	}
	
	
}
