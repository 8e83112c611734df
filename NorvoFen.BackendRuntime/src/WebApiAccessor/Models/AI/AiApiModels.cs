/*
 * Defines the data shapes exchanged with the AI endpoints: a token-status request and response,
 * derived request and response pairs for a test prompt, a feature preflight check and an image
 * alt-text result, plus provider-usage and admin-summary shapes. The test-prompt and preflight
 * requests derive from AiTokenStatusRequestApiModel and so carry LicenseKey. The prompt, preflight
 * and alt-text responses derive from AiTokenStatusResponseApiModel and so also carry the balance,
 * consumption and start/purchase flags. The types hold no logic. Every string, list and
 * nested-object property starts as an empty string, empty array or new instance, except LicenseKey
 * and Prompt, which start as null.
 */
using System.Collections.Generic;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models.AI
{
	//--------------------------------------------------------------
	/// <summary>
	/// COMMON AI MODELS
	/// </summary>
	public class AiTokenStatusRequestApiModel
	{
		//--------------------------------------------------------------
		public string LicenseKey { get; set; }

		//--------------------------------------------------------------
		public AiTokenStatusRequestApiModel()
		{
			// The constructor sets nothing, so LicenseKey stays null until assigned, unlike the
			// defaulted strings on the response side.
			return;
		}
	}

	//--------------------------------------------------------------
	public class AiTokenStatusResponseApiModel
	{
		//--------------------------------------------------------------
		public bool Succeeded { get; set; }
		/// <summary>
		/// Message and the article fields default to empty strings, so a response built without
		/// them still holds non-null text.
		/// </summary>
		public string Message { get; set; } = string.Empty;
		public string LicenseArticleNumber { get; set; } = string.Empty;
		public string LicenseArticleName { get; set; } = string.Empty;
		public string EntitlementKind { get; set; } = string.Empty;
		/// <summary>
		/// Token counts are long, and a fresh instance reports zero balance and zero consumption.
		/// </summary>
		public long BalanceTokens { get; set; }
		public long ConsumedTokens { get; set; }
		/// <summary>
		/// Both flags start false, so a response that is never filled in reports that no request
		/// can start and no tokens can be purchased.
		/// </summary>
		public bool CanStartRequest { get; set; }
		public bool CanPurchaseTokens { get; set; }
		/// <summary>
		/// Nullable, so a missing booking date is null rather than DateTime.MinValue.
		/// </summary>
		public System.DateTime? LastBookingDateUtc { get; set; }
		public int DurationMs { get; set; }

		//--------------------------------------------------------------
		public AiTokenStatusResponseApiModel()
		{
			return;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI TEST PROMPT MODELS
	/// </summary>
	public sealed class AiRunTestPromptRequestApiModel : AiTokenStatusRequestApiModel
	{
		//--------------------------------------------------------------
		public string Prompt { get; set; }

		//--------------------------------------------------------------
		public AiRunTestPromptRequestApiModel()
		{
			// Inherits LicenseKey from the token-status request, so a test prompt carries the
			// license key plus the Prompt text, which is null until set.
			return;
		}
	}

	//--------------------------------------------------------------
	public sealed class AiRunTestPromptResponseApiModel : AiTokenStatusResponseApiModel
	{
		//--------------------------------------------------------------
		public string ResultText { get; set; } = string.Empty;
		/// <summary>
		/// UsedTokens sits beside the inherited BalanceTokens and ConsumedTokens, and the model
		/// does not tie them together, so any relation between the three comes from whoever fills
		/// the response.
		/// </summary>
		public long UsedTokens { get; set; }
		public bool IsExternalProcessing { get; set; }
		public string ProviderName { get; set; } = string.Empty;
		/// <summary>
		/// Pre-created, so callers can read ProviderUsage fields without a null check unless it is
		/// explicitly set to null.
		/// </summary>
		public AiProviderUsageApiModel ProviderUsage { get; set; } = new AiProviderUsageApiModel();

		//--------------------------------------------------------------
		public AiRunTestPromptResponseApiModel()
		{
			return;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI PREFLIGHT MODELS
	/// </summary>
	public sealed class AiFeaturePreflightRequestApiModel : AiTokenStatusRequestApiModel
	{
		//--------------------------------------------------------------
		public string FeatureKey { get; set; } = string.Empty;

		//--------------------------------------------------------------
		public AiFeaturePreflightRequestApiModel()
		{
			// FeatureKey defaults to an empty string, so a preflight request with no feature named
			// sends empty text rather than null, while the inherited LicenseKey can still be null.
			return;
		}
	}

	//--------------------------------------------------------------
	public sealed class AiFeaturePreflightResponseApiModel : AiTokenStatusResponseApiModel
	{
		//--------------------------------------------------------------
		public string FeatureKey { get; set; } = string.Empty;
		/// <summary>
		/// The descriptive strings below default to empty, so an unfilled preflight result carries
		/// empty text rather than null.
		/// </summary>
		public string RequestType { get; set; } = string.Empty;
		public string ScenarioId { get; set; } = string.Empty;
		public string EstimateSource { get; set; } = string.Empty;
		public string PreflightPolicy { get; set; } = string.Empty;
		/// <summary>
		/// MinimumStartTokens and EstimatedTokens are long like the inherited BalanceTokens, so
		/// they can be compared with it without any conversion.
		/// </summary>
		public long MinimumStartTokens { get; set; }
		public long EstimatedTokens { get; set; }
		/// <summary>
		/// These three are plain ints and read 0 when unset.
		/// </summary>
		public int SampleCount { get; set; }
		public int StatisticsWindowDays { get; set; }
		public int EstimatePercentile { get; set; }
		/// <summary>
		/// CanStartFeature is a separate flag from the inherited CanStartRequest, and both start
		/// false.
		/// </summary>
		public bool CanStartFeature { get; set; }
		/// <summary>
		/// ShouldWarn defaults to false and WarningMessage to empty, so no warning shows unless
		/// both are filled.
		/// </summary>
		public bool ShouldWarn { get; set; }
		public string WarningMessage { get; set; } = string.Empty;

		//--------------------------------------------------------------
		public AiFeaturePreflightResponseApiModel()
		{
			return;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI IMAGE ALT TEXT MODELS
	/// </summary>
	public sealed class AiGenerateImageAltTextResponseApiModel : AiTokenStatusResponseApiModel
	{
		//--------------------------------------------------------------
		public string ResultText { get; set; } = string.Empty;
		/// <summary>
		/// Repeats the ResultText, UsedTokens, IsExternalProcessing, ProviderName and ProviderUsage
		/// members of the test-prompt response and adds Language and Warnings. The two types share
		/// no base beyond the token-status response, so a change to one shape does not reach the
		/// other.
		/// </summary>
		public string Language { get; set; } = string.Empty;
		public long UsedTokens { get; set; }
		public bool IsExternalProcessing { get; set; }
		public string ProviderName { get; set; } = string.Empty;
		/// <summary>
		/// Typed as IReadOnlyList and defaulted to the shared empty array, so consumers can
		/// enumerate it without a null check and cannot add to it through this type.
		/// </summary>
		public IReadOnlyList<string> Warnings { get; set; } = System.Array.Empty<string>();
		public AiProviderUsageApiModel ProviderUsage { get; set; } = new AiProviderUsageApiModel();

		//--------------------------------------------------------------
		public AiGenerateImageAltTextResponseApiModel()
		{
			return;
		}
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI PROVIDER USAGE MODELS
	/// </summary>
	public sealed class AiProviderUsageApiModel
	{
		//--------------------------------------------------------------
		public string GenerationId { get; set; } = string.Empty;
		public string EffectiveModel { get; set; } = string.Empty;
		public string UpstreamProvider { get; set; } = string.Empty;
		/// <summary>
		/// The token counts are long and default to 0. TotalTokens is stored as given, not computed
		/// from PromptTokens and CompletionTokens.
		/// </summary>
		public long PromptTokens { get; set; }
		public long CompletionTokens { get; set; }
		public long TotalTokens { get; set; }
		public long ReasoningTokens { get; set; }
		public long CachedTokens { get; set; }
		public long CacheWriteTokens { get; set; }
		/// <summary>
		/// Cost amounts are nullable decimals, so a missing figure is null rather than 0, and
		/// decimal keeps the values exact in base ten.
		/// </summary>
		public decimal? CostAmount { get; set; }
		public decimal? CostBaseAmount { get; set; }
		public decimal? CostEurAmount { get; set; }
		public decimal? UpstreamCostAmount { get; set; }
		public decimal? UpstreamCostBaseAmount { get; set; }
		public decimal? UpstreamCostEurAmount { get; set; }
		/// <summary>
		/// The unit and currency labels default to empty strings and pair by name with the nullable
		/// amounts above.
		/// </summary>
		public string CostUnit { get; set; } = string.Empty;
		public string CostBaseCurrency { get; set; } = string.Empty;
		public string UpstreamCostUnit { get; set; } = string.Empty;
		public string UpstreamCostBaseCurrency { get; set; } = string.Empty;
		/// <summary>
		/// The rate, its source and its date are stored next to CostEurAmount, but nothing in this
		/// type derives one from the others.
		/// </summary>
		public decimal? CostEurExchangeRate { get; set; }
		public string CostEurExchangeRateSource { get; set; } = string.Empty;
		public System.DateTime? CostEurExchangeRateDateUtc { get; set; }
		/// <summary>
		/// Defaults to false, so a usage record reads as not estimated unless this is set.
		/// </summary>
		public bool IsEstimated { get; set; }
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI ADMIN SUMMARY MODELS
	/// </summary>
	public sealed class AiAdminSummaryResponseApiModel
	{
		//--------------------------------------------------------------
		public string DefaultProviderId { get; set; } = string.Empty;
		public bool SafetyEnabled { get; set; }
		/// <summary>
		/// The character limits are nullable ints, so an unset limit is null rather than 0.
		/// </summary>
		public int? MaxPromptCharacters { get; set; }
		public int? MaxDataBlockCharacters { get; set; }
		public int? MaxResponseCharacters { get; set; }
		public bool BlockPromptInjectionSignals { get; set; }
		public bool BlockMediumRiskInputs { get; set; }
		public bool BlockHighRiskInputs { get; set; }
		public bool ReturnPlainTextOnly { get; set; }
		public bool LogPromptInjectionSignals { get; set; }
		/// <summary>
		/// Both string lists default to the shared empty array.
		/// </summary>
		public IReadOnlyList<string> PromptInjectionMarkers { get; set; } = System.Array.Empty<string>();
		public IReadOnlyList<string> ProviderOverrideAllowedLicenseKeys { get; set; } = System.Array.Empty<string>();
		/// <summary>
		/// The nested summaries are pre-created and the list members default to empty arrays, so an
		/// admin summary can be walked without null checks unless a member is set to null.
		/// </summary>
		public AiAdminEntitlementSummaryApiModel Entitlements { get; set; } = new AiAdminEntitlementSummaryApiModel();
		public AiAdminAltTextFeatureSummaryApiModel AltTextFeature { get; set; } = new AiAdminAltTextFeatureSummaryApiModel();
		public IReadOnlyList<AiAdminProviderSummaryApiModel> Providers { get; set; } = System.Array.Empty<AiAdminProviderSummaryApiModel>();
		public IReadOnlyList<AiAdminLicenseOverrideSummaryApiModel> LicenseOverrides { get; set; } = System.Array.Empty<AiAdminLicenseOverrideSummaryApiModel>();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI ADMIN ENTITLEMENT SUMMARY MODELS
	/// </summary>
	public sealed class AiAdminEntitlementSummaryApiModel
	{
		//--------------------------------------------------------------
		public bool Enabled { get; set; }
		/// <summary>
		/// The four prefix lists default to empty arrays. The type only carries them and does no
		/// prefix matching.
		/// </summary>
		public bool RequireKnownArticleNumber { get; set; }
		public IReadOnlyList<string> AllowedArticleNumberPrefixes { get; set; } = System.Array.Empty<string>();
		public IReadOnlyList<string> ExpressArticleNumberPrefixes { get; set; } = System.Array.Empty<string>();
		public IReadOnlyList<string> DemoArticleNumberPrefixes { get; set; } = System.Array.Empty<string>();
		public IReadOnlyList<string> BlockedArticleNumberPrefixes { get; set; } = System.Array.Empty<string>();
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI ADMIN ALT TEXT FEATURE SUMMARY MODELS
	/// </summary>
	public sealed class AiAdminAltTextFeatureSummaryApiModel
	{
		//--------------------------------------------------------------
		public bool IsEnabled { get; set; }
		/// <summary>
		/// ProviderIdOverride and EffectiveProviderId are separate strings, and the model does not
		/// compute the effective id from the override.
		/// </summary>
		public string ProviderIdOverride { get; set; } = string.Empty;
		public string EffectiveProviderId { get; set; } = string.Empty;
		public string PreflightPolicy { get; set; } = string.Empty;
		/// <summary>
		/// These settings are nullable ints, unlike the long token fields of
		/// AiFeaturePreflightResponseApiModel, so copying a value from there needs an explicit
		/// cast.
		/// </summary>
		public int? MinimumStartTokens { get; set; }
		public int? FallbackEstimatedTokens { get; set; }
		public int? MinimumSamplesForDynamicEstimate { get; set; }
		public int? StatisticsWindowDays { get; set; }
		public int? EstimatePercentile { get; set; }
		public int? MaxPreparedImageBytes { get; set; }
		public int? MaxPreparedImageLongEdgePixels { get; set; }
		public int? MinInputEdgePixels { get; set; }
		public bool AllowGifFirstFrameOnly { get; set; }
		/// <summary>
		/// Defaults to the shared empty array.
		/// </summary>
		public IReadOnlyList<string> AcceptedMimeTypes { get; set; } = System.Array.Empty<string>();
		public string PromptVersion { get; set; } = string.Empty;
	}

	//--------------------------------------------------------------
	/// <summary>
	/// AI ADMIN LICENSE OVERRIDE SUMMARY MODELS
	/// </summary>
	public sealed class AiAdminLicenseOverrideSummaryApiModel
	{
		//--------------------------------------------------------------
		public string LicenseKey { get; set; } = string.Empty;
		/// <summary>
		/// LicenseKey and ProviderId default to empty strings, and both flags default to false.
		/// </summary>
		public string ProviderId { get; set; } = string.Empty;
		public bool IsEnabled { get; set; }
		public bool IsAllowedBySafetyAllowList { get; set; }
	}
}
