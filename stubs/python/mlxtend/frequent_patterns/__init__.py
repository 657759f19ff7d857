# Stand-in for mlxtend.frequent_patterns (see ../__init__.py): level-wise Apriori over a one-hot
# frame, and the rules of each frequent itemset.
from itertools import combinations

import numpy as np
import pandas as pd


def apriori(df, min_support=0.5, use_colnames=False, max_len=None):
    data = df.to_numpy(dtype=bool)
    rows = data.shape[0]
    names = list(df.columns) if use_colnames else list(range(data.shape[1]))
    found = []
    level = [(i,) for i in range(data.shape[1])]
    size = 1
    while level and (max_len is None or size <= max_len):
        frequent = []
        for itemset in level:
            support = data[:, list(itemset)].all(axis=1).sum() / rows
            if support >= min_support:
                frequent.append(itemset)
                found.append((support, frozenset(names[i] for i in itemset)))
        known = set(frequent)
        level = sorted({tuple(sorted(set(a) | set(b))) for a in frequent for b in frequent
                        if a[:-1] == b[:-1] and a[-1] < b[-1]})
        level = [c for c in level if all(s in known for s in combinations(c, size))]
        size += 1
    return pd.DataFrame({"support": [f[0] for f in found], "itemsets": [f[1] for f in found]})


def association_rules(df, metric="confidence", min_threshold=0.8):
    support = dict(zip(df["itemsets"], df["support"]))
    rules = []
    for itemset, both in support.items():
        for size in range(1, len(itemset)):
            for antecedent in map(frozenset, combinations(sorted(itemset), size)):
                consequent = itemset - antecedent
                a, c = support[antecedent], support[consequent]
                confidence = both / a
                lift = confidence / c
                rule = {"antecedents": antecedent, "consequents": consequent, "antecedent support": a,
                        "consequent support": c, "support": both, "confidence": confidence, "lift": lift,
                        "leverage": both - a * c,
                        "conviction": np.inf if confidence == 1 else (1 - c) / (1 - confidence)}
                if rule[metric] >= min_threshold:
                    rules.append(rule)
    columns = ["antecedents", "consequents", "antecedent support", "consequent support", "support",
               "confidence", "lift", "leverage", "conviction"]
    return pd.DataFrame(rules, columns=columns)
