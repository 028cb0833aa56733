using UnityEngine;
using UnityEngine.Events;

public class ConflictController : MonoBehaviour
{
	public GameObject conflictModal;

	public UnityEvent onResolutionPolicySelected = new UnityEvent();

	/// <summary>
	/// User-selected conflict policy.
	/// </summary>
	public ConflictPolicy ResolutionPolicy
	{
		get; set;
	}
	
	public void UseRemotePolicy()
	{
		ResolutionPolicy = ConflictPolicy.Remote;

		conflictModal.SetActive(false);

		onResolutionPolicySelected.Invoke();
	}
	
	public void UseLocalPolicy()
	{
		ResolutionPolicy = ConflictPolicy.Local;
		
		conflictModal.SetActive(false);
		
		onResolutionPolicySelected.Invoke();
	}
	
	public void UseLatestPolicy()
	{
		ResolutionPolicy = ConflictPolicy.Latest;
		
		conflictModal.SetActive(false);
		
		onResolutionPolicySelected.Invoke();
	}
	
	public void ShowMessage()
	{
		conflictModal.SetActive(true);
	}

	
	// Use this for initialization
	private void Awake()
	{
		conflictModal.SetActive(false);
	}

	public enum ConflictPolicy
	{
		/// <summary>
		/// No resolution method has been selected.
		/// </summary>
		None = 0,

		/// <summary>
		/// Get remote data.
		/// </summary>
		Remote = 1,

		/// <summary>
		/// Set remote data.
		/// </summary>
		Local = 2,

		/// <summary>
		/// Use latest modified data.
		/// </summary>
		Latest = 3
	}
}
