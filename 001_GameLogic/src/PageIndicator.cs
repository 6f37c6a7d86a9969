/*
 * Builds a centred row of page-dot splines and highlights one of them. InitIndicators must run
 * with a positive count before SetActive or DisactiveAll, because both read the list it creates.
 * SetActive greys every dot, then outlines and lightens the chosen one.
 */
using UnityEngine;
using System.Collections.Generic;
public class PageIndicator : MonoBehaviour {
	public RageSpline onePagePrefab;
	List<RageSpline> indicators;
	Settings settings;
	public float Y = 20;
	public float pageStep = 20;
	
	void Awake () {
		settings = GameObject.FindWithTag("Settings").GetComponent<Settings>();
	}
	public void InitIndicators(int count, float scale){
		if (count == 0) return;
		indicators = new List<RageSpline>();
		// The row starts left of centre by half its width: with width 320, step 20, scale 1 and
		// three dots, the dots sit at x 140, 160 and 180.
		Vector3 position = new Vector3(Screen.width/(float)2-pageStep*scale*(count-1)/(float)2, Y * scale, 0);
		for (int cnt=0; cnt < count; cnt++){
			RageSpline o = Instantiate(onePagePrefab) as RageSpline;
			o.transform.position = position;
			o.transform.localScale *= scale;
					o.SetAntialiasingWidth(0.5f*scale);
				o.RefreshMesh();
			position += new Vector3(pageStep*scale, 0, 0);
			indicators.Add(o);
		}		
	}
	public void DisactiveAll(){
		for (int cnt=0; cnt < indicators.Count; cnt++){
			indicators[cnt].SetOutline(RageSpline.Outline.None);
			indicators[cnt].SetFillColor1(new Color(50/(float)255,50/(float)255,50/(float)255));
			indicators[cnt].RefreshMesh();
		}
	}
	public void SetActive(int number){
		// Out-of-range numbers are ignored.
		if (number < 0 || number >= indicators.Count) return;
		DisactiveAll();
		indicators[number].SetOutline(RageSpline.Outline.Loop);
		indicators[number].SetOutlineColor1(new Color(100/(float)255,100/(float)255,100/(float)255));
		indicators[number].SetFillColor1(new Color(100/(float)255,100/(float)255,100/(float)255));
		indicators[number].RefreshMesh();	
	}
}
