/*
 * Result types for recovery-mail and account-data updates; neither one carries any data.
 */
using PlayFab;
using UnityEngine;

public class GameEnginePlayerAccountSendRecoveryMailResult
{
	public GameEnginePlayerAccountSendRecoveryMailResult()
	{
	}
}

public class GameEnginePlayerAccountUpdateAccountDataResult
{
	public GameEnginePlayerAccountUpdateAccountDataResult()
	{
	}
}
