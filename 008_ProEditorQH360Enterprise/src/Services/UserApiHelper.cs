/*
 * Wraps calls on a freshly built UserService so that callers get a Result with one consistent
 * shape instead of raw service results or exceptions. Each Result-returning method passes a
 * Success result through unchanged. It rebuilds an Unauthorized result around a single localized
 * message, turns any other status into Failure carrying the first reported failure's code and
 * message (or a localized default), and turns a thrown exception into Error carrying the
 * exception's message. Each of those non-success paths logs an error before returning. No state is
 * held between calls, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;

namespace Pro.EditorQH360Enterprise.Services
{
	/// <summary>
	/// Has no fields and only static members, and each method constructs its own UserService, so
	/// nothing here carries over from one call to the next.
	/// </summary>
	internal class UserApiHelper
	{
		/// <summary>
		/// NoInlining keeps this method as its own stack frame instead of letting the JIT merge it
		/// into callers; every method in this class carries the same attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<ResGetInfo> GetUserInfo()
		{
			// Anything thrown while constructing the service or making the call lands in the catch
			// below and comes back as an Error result.
			try
			{
				Result<ResGetInfo> info = new UserService().GetInfo();
				// On Success the service's own Result object is returned as is, so the caller
				// receives exactly the Header and Body the service produced.
				if (info.Status == EResutStatus.Success)
				{
					return info;
				}
				// On Unauthorized the service's header is discarded. The replacement holds one
				// failure with localized text, and its Code is left at the long default of 0.
				if (info.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<ResGetInfo>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				// This default text is kept when the service reported no failures, or when the
				// first failure's message is null or empty.
				string text = StringTable.StringTable.Get(7406);
				long code = 0L;
				// A null header, a null array or an empty array leaves code at 0. Only the first
				// failure is read and any later ones are dropped. Example: Falures = [{Code = 42,
				// Mess = ""}] produces a Failure with Code 42 and the default text.
				if (info.Header != null && info.Header.Falures != null && info.Header.Falures.Length != 0)
				{
					code = info.Header.Falures[0].Code;
					if (!string.IsNullOrEmpty(info.Header.Falures[0].Mess))
					{
						text = info.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<ResGetInfo>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				// An exception is logged together with the exception object. The result is Error
				// rather than Failure, which keeps thrown errors apart from failures the service
				// reported, and its single failure carries ex.Message with Code 0.
				Log.Print.Error(StringTable.StringTable.Get(7426), ex);
				return new Result<ResGetInfo>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		/// <summary>
		/// Because of params, callers may list products as separate arguments or pass none; with no
		/// arguments an empty array is forwarded to the service.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<List<ResPermissions>> GetPermissions(params EProduct[] aProductList)
		{
			try
			{
				Result<List<ResPermissions>> permissions = new UserService().GetPermissions(aProductList);
				if (permissions.Status == EResutStatus.Success)
				{
					return permissions;
				}
				// The Unauthorized handling is rebuilt the same way as in GetUserInfo: one
				// localized message and Code 0.
				if (permissions.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7452));
					return new Result<List<ResPermissions>>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				// Unlike the other methods, the default here is an empty string rather than
				// localized text. When the service gives no message, the Failure's Mess is ""
				// while the log line still shows the localized label.
				string text = "";
				long code = 0L;
				if (permissions.Header != null && permissions.Header.Falures != null && permissions.Header.Falures.Length != 0)
				{
					code = permissions.Header.Falures[0].Code;
					if (!string.IsNullOrEmpty(permissions.Header.Falures[0].Mess))
					{
						text = permissions.Header.Falures[0].Mess;
					}
				}
				// The log entry is a localized label followed by the service message, but the
				// returned Mess holds the service message alone.
				Log.Print.Error(StringTable.StringTable.Get(7492) + text);
				return new Result<List<ResPermissions>>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7492), ex);
				return new Result<List<ResPermissions>>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<List<ResGetAccList>> GetAccountList()
		{
			try
			{
				// The request always names exactly one platform, built as a one-element array on
				// every call.
				Result<List<ResGetAccList>> accList = new UserService().GetAccList(new EPlatform[1] { EPlatform.QH360 });
				if (accList.Status == EResutStatus.Success)
				{
					return accList;
				}
				if (accList.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<List<ResGetAccList>>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				// The default message is used when the service supplies no usable first-failure
				// message; the code is still copied whenever a first failure exists.
				string text = StringTable.StringTable.Get(7510);
				long code = 0L;
				if (accList.Header != null && accList.Header.Falures != null && accList.Header.Falures.Length != 0)
				{
					code = accList.Header.Falures[0].Code;
					if (!string.IsNullOrEmpty(accList.Header.Falures[0].Mess))
					{
						text = accList.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<List<ResGetAccList>>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7530), ex);
				return new Result<List<ResGetAccList>>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<List<ResGetAccList>> GetAccountHistory()
		{
			try
			{
				// Same one-platform request as GetAccountList but against the history call; it
				// returns the same element type, so both lists can be handled by the same code.
				Result<List<ResGetAccList>> accListHistory = new UserService().GetAccListHistory(new EPlatform[1] { EPlatform.QH360 });
				if (accListHistory.Status == EResutStatus.Success)
				{
					return accListHistory;
				}
				if (accListHistory.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<List<ResGetAccList>>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				string text = StringTable.StringTable.Get(7556);
				long code = 0L;
				if (accListHistory.Header != null && accListHistory.Header.Falures != null && accListHistory.Header.Falures.Length != 0)
				{
					code = accListHistory.Header.Falures[0].Code;
					if (!string.IsNullOrEmpty(accListHistory.Header.Falures[0].Mess))
					{
						text = accListHistory.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<List<ResGetAccList>>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7580), ex);
				return new Result<List<ResGetAccList>>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<ResGetAccList> AddAccount(UserAccAdd account)
		{
			try
			{
				Result<ResGetAccList> result = new UserService().AccAdd(account);
				if (result.Status == EResutStatus.Success)
				{
					return result;
				}
				if (result.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<ResGetAccList>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				// The default text applies when there is no first failure, or when its code is not
				// specially mapped and its message is empty.
				string text = StringTable.StringTable.Get(7620);
				long code = 0L;
				if (result.Header != null && result.Header.Falures != null && result.Header.Falures.Length != 0)
				{
					code = result.Header.Falures[0].Code;
					// The code is copied into the result before any message choice, so it survives
					// even when the message is replaced by localized text.
					long failureCode = result.Header.Falures[0].Code;
					// Two failure codes override the service's message with fixed localized texts;
					// any other code falls back to the service message if it is non-empty.
					// Example: {Code = 10007, Mess = "x"} yields Code 10007 with the mapped text,
					// while {Code = 5, Mess = ""} yields Code 5 with the default text.
					if (failureCode == 10007)
					{
						text = StringTable.StringTable.Get(7670);
					}
					else if (failureCode == 90401)
					{
						text = StringTable.StringTable.Get(7636);
					}
					else if (!string.IsNullOrEmpty(result.Header.Falures[0].Mess))
					{
						text = result.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<ResGetAccList>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7690), ex);
				return new Result<ResGetAccList>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<List<ResGetAccList>> AddAccounts(UserAccAdds accounts)
		{
			try
			{
				Result<List<ResGetAccList>> result = new UserService().AccAdds(accounts);
				if (result.Status == EResutStatus.Success)
				{
					return result;
				}
				if (result.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<List<ResGetAccList>>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				// Shares AddAccount's default text for the bulk call.
				string text = StringTable.StringTable.Get(7620);
				long code = 0L;
				if (result.Header != null && result.Header.Falures != null && result.Header.Falures.Length != 0)
				{
					code = result.Header.Falures[0].Code;
					long failureCode = result.Header.Falures[0].Code;
					// Only 10007 is remapped here; every other code, 90401 included, falls through
					// to the service's own message or the default.
					if (failureCode == 10007)
					{
						text = StringTable.StringTable.Get(7670);
					}
					else if (!string.IsNullOrEmpty(result.Header.Falures[0].Mess))
					{
						text = result.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<List<ResGetAccList>>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7714), ex);
				return new Result<List<ResGetAccList>>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<object> EditAccount(UserAccEdit account)
		{
			try
			{
				// The payload is untyped (object), so a Success result is passed through with
				// whatever Body the service set.
				Result<object> result = new UserService().AccEdit(account);
				if (result.Status == EResutStatus.Success)
				{
					return result;
				}
				if (result.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<object>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				// Same default-and-first-failure rule as GetUserInfo, with its own localized
				// default.
				string text = StringTable.StringTable.Get(7748);
				long code = 0L;
				if (result.Header != null && result.Header.Falures != null && result.Header.Falures.Length != 0)
				{
					code = result.Header.Falures[0].Code;
					if (!string.IsNullOrEmpty(result.Header.Falures[0].Mess))
					{
						text = result.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<object>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7764), ex);
				return new Result<object>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Result<object> DeleteAccounts(UserAccDeletes accounts)
		{
			try
			{
				Result<object> result = new UserService().AccDeletes(accounts);
				if (result.Status == EResutStatus.Success)
				{
					return result;
				}
				if (result.Status == EResutStatus.Unauthorized)
				{
					Log.Print.Error(StringTable.StringTable.Get(7380));
					return new Result<object>
					{
						Status = EResutStatus.Unauthorized,
						Header = new ResutHeader
						{
							Falures = new ResutHeader.ResutFalure[1]
							{
								new ResutHeader.ResutFalure
								{
									Mess = StringTable.StringTable.Get(7380)
								}
							}
						}
					};
				}
				string text = StringTable.StringTable.Get(7790);
				long code = 0L;
				// This condition also requires a non-empty first message, so the whole block is
				// skipped when the message is empty and code stays 0. Example: {Code = 77, Mess =
				// ""} yields a Failure with the default text and Code 0.
				if (result.Header != null && result.Header.Falures != null && result.Header.Falures.Length != 0 && !string.IsNullOrEmpty(result.Header.Falures[0].Mess))
				{
					code = result.Header.Falures[0].Code;
					if (!string.IsNullOrEmpty(result.Header.Falures[0].Mess))
					{
						text = result.Header.Falures[0].Mess;
					}
				}
				Log.Print.Error(text);
				return new Result<object>
				{
					Status = EResutStatus.Failure,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = text,
								Code = code
							}
						}
					}
				};
			}
			catch (Exception ex)
			{
				Log.Print.Error(StringTable.StringTable.Get(7806), ex);
				return new Result<object>
				{
					Status = EResutStatus.Error,
					Header = new ResutHeader
					{
						Falures = new ResutHeader.ResutFalure[1]
						{
							new ResutHeader.ResutFalure
							{
								Mess = ex.Message
							}
						}
					}
				};
			}
		}

		/// <summary>
		/// Unlike the other methods this one is public and reduces the outcome to a bool. It
		/// returns true only when the call succeeds and the body's Status equals 2. A non-success
		/// result or any other body status gives false without logging; only an exception is
		/// logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsAccountAuthorized(long accountId)
		{
			try
			{
				// The request pairs the given account id with the same fixed platform value used
				// by the account list calls.
				ReqAccCheck request = new ReqAccCheck();
				request.AccId = accountId;
				request.Platform = EPlatform.QH360;
				Result<ResAccCheck> response = new UserService().AccCheck(request);
				// && short-circuits, so response.Body is read only when the call reported Success.
				if (response.Status == EResutStatus.Success && response.Body.Status == 2)
				{
					return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				// Exceptions are logged and mapped to false, so callers cannot tell a failed check
				// from an account that is not in status 2.
				Log.Print.Error(StringTable.StringTable.Get(7838), ex);
				return false;
			}
		}
	}
}
