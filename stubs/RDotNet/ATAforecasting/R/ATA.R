# Stand-in for ATAforecasting's ATA (see README): the ATA method with an additive trend. Level and
# trend are weighted averages whose weights, p/t and q/t, shrink as t grows:
#   S_t = (p/t) X_t + (1 - p/t) (S_{t-1} + T_{t-1}),  T_t = (q/t) (S_t - S_{t-1}) + (1 - q/t) T_{t-1}
# (for t <= p the level is X_t, for t <= q the trend is the last change). p in 1..n and q in 0..p
# are chosen by the smallest mean squared one-step error. X is a numeric vector, ts or data frame
# (its first column). The answer holds the one-step fitted values and the h forecasts.
ATA <- function(X, h = 1) {
  x <- as.numeric(if (is.data.frame(X)) X[[1]] else X)
  n <- length(x)
  run <- function(p, q) {
    S <- numeric(n); Tr <- numeric(n); fit <- rep(NA_real_, n)
    S[1] <- x[1]; Tr[1] <- 0
    for (t in seq_len(n)[-1]) {
      fit[t] <- S[t - 1] + Tr[t - 1]
      S[t] <- if (t <= p) x[t] else (p / t) * x[t] + (1 - p / t) * (S[t - 1] + Tr[t - 1])
      Tr[t] <- if (t <= q) x[t] - x[t - 1] else (q / t) * (S[t] - S[t - 1]) + (1 - q / t) * Tr[t - 1]
    }
    list(fitted = fit, level = S[n], trend = Tr[n], mse = mean((x - fit)^2, na.rm = TRUE), p = p, q = q)
  }
  best <- NULL
  for (p in seq_len(n)) for (q in 0:p) {
    m <- run(p, q)
    if (is.null(best) || m$mse < best$mse) best <- m
  }
  structure(list(fitted = best$fitted, forecast = best$level + best$trend * seq_len(h),
                 p = best$p, q = best$q, actual = x), class = "ata")
}
