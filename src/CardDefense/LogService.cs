/*
 * Declares a service type on the AService base with only an empty constructor.
 */
using UnityEngine;

namespace CardDefense
{
	//로그 서비스
	public class LogService : AService
	{
	public LogService()
	{
	}
	}
}
